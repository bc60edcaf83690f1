/*
 * Row of the eventlog table: a category and subcategory, two key strings, free-text logdata and
 * the creation time.
 */
using System;
using Dapper.Contrib.Extensions;

namespace IxdaLin.Data.Database
{
    [Table("eventlog")]
    public class Eventlog : DatabaseVO
    {
        public string logcate { get; set; }           
        public string logsubcate { get; set; }                       
        public string logkey1 { get; set; }                       
        public string logkey2 { get; set; }
        public string logdata { get; set; }           
        public DateTime cdate { get; set; }           
    }
}

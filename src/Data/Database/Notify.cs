/*
 * Row of the notify table, with sender and receiver ids and names, a message and its creation
 * time.
 */
using System;
using Dapper.Contrib.Extensions;

namespace IxdaLin.Data.Database
{
    [Table("notify")]
    public class Notify : DatabaseVO
    {
        public string fromuserid { get; set; }
        public string fromusername { get; set; }
        public string touserid { get; set; }
        public string tousername { get; set; }
        public string msg { get; set; }             
        public DateTime cdate { get; set; }
    }
}

/*
 * Row of the sharefile table, linking a filenamefull from one userid to another, with an
 * isdirectory flag and a nullable ddate.
 */
using System;
using Dapper.Contrib.Extensions;

namespace IxdaLin.Data.Database
{
    [Table("sharefile")]
    public class Sharefile : DatabaseVO
    {
        public string filenamefull { get; set; }  
        public string fromuserid { get; set; }    
        public string touserid { get; set; }      
        public int isdirectory { get; set; }             
        public DateTime? ddate { get; set; }      
        public DateTime udate { get; set; }       
        public DateTime cdate { get; set; }       
    }
}

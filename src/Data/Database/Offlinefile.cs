/*
 * Row of the offlinefile table. ApiOutRestSyncOfflinefile sends filenamefull, fromuserid,
 * isdirectory, ddate and udate, but not cdate.
 */
using System;
using Dapper.Contrib.Extensions;

namespace IxdaLin.Data.Database
{
    [Table("offlinefile")]
    public class Offlinefile : DatabaseVO
    {
        public string filenamefull { get; set; }  
        public string fromuserid { get; set; }    
        public int isdirectory { get; set; }             
        public DateTime? ddate { get; set; }      
        public DateTime udate { get; set; }       
        public DateTime cdate { get; set; }       
    }
}

/*
 * Row of the fileimg table keyed by filenamefull. It holds thumb bytes, an iresult string and ext,
 * with nullable idate and ddate alongside the required udate and cdate.
 */
using System;
using Dapper.Contrib.Extensions;

namespace IxdaLin.Data.Database
{
    [Table("fileimg")]
    public class Fileimg : DatabaseVO
    {
        public string filenamefull { get; set; }      
        public byte[] thumb { get; set; }            
        public string iresult { get; set; }           
        public string ext { get; set; }
        public DateTime? idate { get; set; }          
        public DateTime? ddate { get; set; }          
        public DateTime udate { get; set; }           
        public DateTime cdate { get; set; }        
    }
}

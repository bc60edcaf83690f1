/*
 * Row of the path table, naming a path by full name, parent and own name, with a pathtype, a
 * fromuserid and a nullable ddate.
 */
using System;
using Dapper.Contrib.Extensions;

namespace IxdaLin.Data.Database
{
    [Table("path")]
    public class PathVO : DatabaseVO
    {
        public string pathnamefull { get; set; }  
        public string parentpath { get; set; }    
        public string pathname { get; set; }             
        public int pathtype { get; set; }          
        public string fromuserid { get; set; }    
        public DateTime? ddate { get; set; }      
        public DateTime udate { get; set; }       
        public DateTime cdate { get; set; }       
    }
}

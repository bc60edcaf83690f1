/*
 * Row of the file table, describing one file or directory by full name, parent path, name and
 * extension. ddate is the only nullable date. ApiOutRestSyncFileindex sends every field here
 * except cdate.
 */
using System;
using Dapper.Contrib.Extensions;

namespace IxdaLin.Data.Database
{
    [Table("file")]
    public class FileVO : DatabaseVO
    {
        public string filenamefull { get; set; }  
        public string parentpath { get; set; }    
        public string filename { get; set; }           
        public string fileext { get; set; }
        public long filesize { get; set; }          
        public DateTime lastwritetimeutc { get; set; } 
        public DateTime creationtimeutc { get; set; }       
        public int isdirectory { get; set; }             
        public int filetype { get; set; }         
        public string fromuserid { get; set; }     
        public DateTime? ddate { get; set; }       
        public DateTime udate { get; set; }      
        public DateTime cdate { get; set; }      
    }
}

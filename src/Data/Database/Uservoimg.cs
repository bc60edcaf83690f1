/*
 * Row of the uservoimg table holding, per userid, the raw and thumb byte arrays, the ints size_r
 * and size_t, and ext.
 */
using System;
using Dapper.Contrib.Extensions;

namespace IxdaLin.Data.Database
{
    [Table("uservoimg")]
    public class Uservoimg : DatabaseVO
    {
        public string userid { get; set; }            
        public byte[] raw { get; set; }              
        public byte[] thumb { get; set; }             
        public int size_r { get; set; }               
        public int size_t { get; set; }               
        public string ext { get; set; }               
        public DateTime? udate { get; set; }          
        public DateTime cdate { get; set; }           
    }
}

/*
 * Row of the uservo table that UservoDAO reads and writes.
 */
using System;
using Dapper.Contrib.Extensions;

namespace IxdaLin.Data.Database
{
    [Table("uservo")]
    public class Uservo : DatabaseVO
    {
        public string userid { get; set; }            
        public string pwd { get; set; }               
        public string username { get; set; }          
        public string note { get; set; }              
        public long diskused { get; set; }             
        /// <summary>
        /// 0 for a live user and 1 after UservoDAO.SetUservoDeleted; getUservoByUserid only returns
        /// rows where this is 0.
        /// </summary>
        public int isdelete { get; set; }             
        public DateTime? idate { get; set; }          
        public DateTime? udate { get; set; }          
        public DateTime cdate { get; set; }           
    }
}

/*
 * Row of the userauth table, tying a userid to a did and token, with device and registration
 * details.
 */
using System;
using Dapper.Contrib.Extensions;

namespace IxdaLin.Data.Database
{
    [Table("userauth")]
    public class Userauth : DatabaseVO
    {
        /// <summary>
        /// Named values for ostype; other numbers are not named here.
        /// </summary>
        public const int OSTYPE_IOS = 1;
        public const int OSTYPE_ANDROID = 2;

        public string userid { get; set; }            
        public string did { get; set; }               
        public string token { get; set; }             
        public string devicename { get; set; }        
        public int ostype { get; set; }               
        public string registerid { get; set; }        
        public string reg_voip { get; set; }          
        public int stagingapp { get; set; }
        /// <summary>
        /// udate is nullable here, unlike cdate.
        /// </summary>
        public DateTime? udate { get; set; }          
        public DateTime cdate { get; set; }           
    }
}

/*
 * Row of the cloudpc table, mapped by the Dapper.Contrib Table attribute. ApiOutRestSyncCloudpc
 * reads its id, name, folder, hosts, port and disk figures; the remaining fields are not sent in
 * that response.
 */
using System;
using Dapper.Contrib.Extensions;

namespace IxdaLin.Data.Database
{
    [Table("cloudpc")]
    public class Cloudpc : DatabaseVO
    {
        public string cloudpcid { get; set; }         
        public string cloudpcname { get; set; }       
        public string sysfolder { get; set; }         
        /// <summary>
        /// Both host and hosts exist, but only hosts is copied into the sync response.
        /// </summary>
        public string host { get; set; }              
        public string hosts { get; set; }             
        public int port { get; set; }                 
        public string locale { get; set; }            
        public long diskused { get; set; }              
        public long diskremain { get; set; }            
        public long disksize { get; set; }              
        public string gcm_api_key { get; set; }       
        public string gcm_senserid { get; set; }      
        public string ios_key { get; set; }           
        public string ios_key_dev { get; set; }       
        public string ios_voip { get; set; }          
        public int filenotify_timeinterval { get; set; }          
        public int dbversion { get; set; }                        
        /// <summary>
        /// Sent as text with milliseconds, together with cdate, in the cloudpc sync response.
        /// </summary>
        public DateTime udate { get; set; }                    
        public DateTime cdate { get; set; }                    
    }
}

/*
 * Builds the response for a cloudpc sync by copying a stored Cloudpc row into a flat object of
 * strings and numbers. Only the fields listed in ApiOutRestSyncCloudpcObj are sent. host, locale,
 * the gcm and ios key fields and the interval and dbversion settings of Cloudpc are not copied.
 */
using IxdaLin.Data.Database;
using IxdaLin.Utils;
using System;
using System.Reflection;

namespace IxdaLin.Data.API
{
    public class ApiOutRestSyncCloudpc : ApiOut
    {
        public class ApiOutRestSyncCloudpcObj
        {
            public string cloudpcversion { get; set; }    
            public string cloudpcid { get; set; }         
            public string cloudpcname { get; set; }       
            public string sysfolder { get; set; }         
            public string hosts { get; set; }             
            public int port { get; set; }                 
            public long diskused { get; set; }            
            public long diskremain { get; set; }          
            public long disksize { get; set; }            
            public string udate { get; set; }             
            public string cdate { get; set; }             
        }

        public ApiOutRestSyncCloudpcObj obj { get; set; }

        public void SetObjFromCloudpc(Cloudpc cloudpc)
        {
            obj = new ApiOutRestSyncCloudpcObj();
            // The version comes from the running assembly rather than from the stored row, so it
            // reflects the deployed code.
            obj.cloudpcversion = $"{Assembly.GetExecutingAssembly().GetName().Version}";
            obj.cloudpcid = cloudpc.cloudpcid;
            obj.cloudpcname = cloudpc.cloudpcname;
            obj.sysfolder = cloudpc.sysfolder;
            obj.diskused = cloudpc.diskused;
            obj.diskremain = cloudpc.diskremain;
            obj.disksize = cloudpc.disksize;
            obj.hosts = cloudpc.hosts;
            obj.port = cloudpc.port;
            // Dates go out as text, with a literal T between date and time and milliseconds at the
            // end.
            obj.udate = DateTimeUtil.ToStr(cloudpc.udate, "yyyy-MM-dd'T'HH:mm:ss.fff");
            obj.cdate = DateTimeUtil.ToStr(cloudpc.cdate, "yyyy-MM-dd'T'HH:mm:ss.fff");
        }
    }
}

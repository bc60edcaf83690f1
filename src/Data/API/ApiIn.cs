/*
 * Request bodies for the REST calls. Every type except ApiInRestUserQrcode derives from
 * ApiInLoggedIn and so carries did and token. ApiInRestUserQrcode derives from the empty ApiIn and
 * instead carries device details alongside a qrcodekey. Each sync request adds its own date
 * string, and the file index and notify requests also add paging fields.
 */
namespace IxdaLin.Data.API
{
    public class ApiIn
    {
    }

    /// <summary>
    /// Shared base for every request that carries the did and token pair.
    /// </summary>
    public class ApiInLoggedIn
    {
        public string did { get; set; }               
        public string token { get; set; }             
    }
    public class ApiInRestSyncCloudpc : ApiInLoggedIn
    {
        public string synccloudpcdate { get; set; }   
    }

    /// <summary>
    /// Adds a filenamefull and isdirectory pair and the four paging fields to the sync date.
    /// </summary>
    public class ApiInRestSyncFileindex : ApiInLoggedIn
    {
        public string syncfileindexdate { get; set; } 
        public string filenamefull { get; set; }      
        public int isdirectory { get; set; }          
        public int page_no { get; set; }              
        public int max_result { get; set; }           
        public int page_count { get; set; }           
        public int row_count { get; set; }
    }

    public class ApiInRestSyncOfflinefile : ApiInLoggedIn
    {
        public string syncofflinefiledate { get; set; } 
    }

    public class ApiInRestSyncSharefile : ApiInLoggedIn
    {
        public string syncsharefiledate { get; set; } 
    }

    /// <summary>
    /// Adds no fields, so did and token alone make up the request.
    /// </summary>
    public class ApiInRestUserLogout : ApiInLoggedIn
    {
    }

    public class ApiInRestUserQrcode : ApiIn
    {
        public string qrcodekey { get; set; }         
        public string did { get; set; }               
        public string devicename { get; set; }        
        public int authtype { get; set; }             
        public int ostype { get; set; }               
        public string osver { get; set; }             
        public string appver { get; set; }            
        public int stagingapp { get; set; }
        public string model { get; set; }             
        public string mf { get; set; }                
    }

    public class ApiInRestSyncUser : ApiInLoggedIn
    {
        public string syncuserdate { get; set; }
    }

    public class ApiInRestUserRenewToken : ApiInLoggedIn
    {
    }

    /// <summary>
    /// Carries a column name and its new value as text, instead of one property per field.
    /// </summary>
    public class ApiInRestUserUpdateInfo : ApiInLoggedIn
    {
        public string column { get; set; }            
        public string value { get; set; }             
    }

    /// <summary>
    /// Carries oldpd and newpd side by side as strings.
    /// </summary>
    public class ApiInRestUserUpdatePd : ApiInLoggedIn
    {
        public string oldpd { get; set; }             
        public string newpd { get; set; }             
    }
    public class ApiInRestSyncNotify : ApiInLoggedIn
    {
        public string syncnotifydate { get; set; }     
        public int page_no { get; set; }              
        public int max_result { get; set; }           
        public int page_count { get; set; }           
        public int row_count { get; set; }
    }
}

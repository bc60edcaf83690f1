/*
 * Numbers each message kind between the mobile web page and the PC: 1000s and 2000s are page
 * requests, 5000s and 6000s the matching PC replies, and 7000s notices the PC starts itself.
 */
namespace IxdaLin.Data
{
    //API type for Mobile Web page coummunication (updated 2021-07-02)
    public enum WsApiType
    {
        //Web page → PC
        WsApiInLogin = 1001,

        WsApiInListFile = 2001,
        WsApiInCreateDirectory = 2002,
        /// <summary>
        /// Implicit values continue from 2002, so MoveFile is 2003 through RecentFile 2008, and
        /// inserting a member here shifts every later value.
        /// </summary>
        WsApiInMoveFile,
        WsApiInDeleteFile,
        WsApiInCopyFile,
        WsApiInSearchFile,
        WsApiInGetFileInfo,
        WsApiInRecentFile,

        WsApiInShareFile = 2101,
        /// <summary>
        /// OfflineFile is 2102, and no member has 2103.
        /// </summary>
        WsApiInOfflineFile,

        WsApiInOfflineFileList = 2104,

        //PC → Web page
        WsApiOutLogin = 5001,

        WsApiOutListFile = 6001,
        /// <summary>
        /// Each reply is its request code plus 4000, e.g. MoveFile 2003 gets 6003.
        /// </summary>
        WsApiOutCreateDirectory,
        WsApiOutMoveFile,
        WsApiOutDeleteFile,    
        WsApiOutCopyFile,
        WsApiOutSearchFile,
        WsApiOutGetFileInfo,
        WsApiOutRecentFile,

        WsApiOutShareFile = 6101,
        WsApiOutOfflineFile,

        WsApiOutOfflineFileList = 6104,

        //PC → Web page (PC INIT)
        WsApiAccountUpdated = 7001,

        WsApiSharefileUpdated,
        WsApiOfflinefileUpdated,
        WsApiFileChanged,
        /// <summary>
        /// The explicit 7006 leaves 7005 without a member, and NotifyUpdated follows as 7007.
        /// </summary>
        WsApiCloudpcUpdated = 7006,
        WsApiNotifyUpdated,
    };


}

/*
 * Serves the upload and download HTTP routes for files and profile images. Uploads are handed to
 * StreamUploadParsingTask, and its result becomes the JSON reply; on failure the partial upload is
 * deleted and the client status is reset. Downloads authenticate with did and token and mark the
 * device as downloading in ClientStatusManager while bytes are sent. The mark is cleared again
 * when the download finishes or fails, and unexpected errors become 400 responses.
 */
using EmbedIO;
using EmbedIO.Routing;
using EmbedIO.WebApi;
using IxdaLin.Business;
using IxdaLin.Data.API;
using IxdaLin.Data.Database;
using System;
using System.IO;
using System.Threading.Tasks;
using static IxdaLin.Data.API.ApiOut;

namespace IxdaLin.WebApi
{
    public class FileWebApiController : WebApiController
    {
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// These values are compared with the filetype sent by clients. The upload and download
        /// sets reuse the same strings, "1" and "2", for profile images and files.
        /// </summary>
        public static string UPLOAD_FILETYPE_PROFILEIMG = "1";
        public static string UPLOAD_FILETYPE_FILE = "2";
        public static string UPLOAD_FILETYPE_PHOTOLIB = "3";
        public static string DOWNLOAD_FILETYPE_PROFILEIMG = "1";
        public static string DOWNLOAD_FILETYPE_FILE = "2";

        /// <summary>
        /// Steps run in a fixed order: PerformTask, then PerformParser, then getApiOut. A null
        /// result is treated as a failure: the same cleanup runs, and the reply becomes an
        /// unexpected-error reply.
        /// </summary>
        [Route(HttpVerbs.Post, "/upload_file")]
        public async Task<ApiOutRestFileUploadFile> UploadFile()
        {
            logger.Debug("FileWebApiController UploadFile...");

            ApiOutRestFileUploadFile apiOut;
            // Declared outside the try so the catch blocks can clean up. It stays null if the
            // constructor throws, which is why those blocks test it first.
            StreamUploadParsingTask task = null;
            try
            {
                task = new StreamUploadParsingTask(Request.InputStream);
                task.PerformTask();
                task.PerformParser();
                apiOut = task.getApiOut();
                if (apiOut == null)
                {
                    logger.Error("apiOut is null!");
                    // Cleanup runs before the error reply is built. It removes the unfinished file
                    // and resets the client status through the task.
                    task.deleteUnfinishedUploadFile();
                    task.resetClientStatus();
                    apiOut = new ApiOutRestFileUploadFile();
                    apiOut.rcode = RCODE_UNEXPECTED_ERROR;
                    apiOut.rdesc = RDESC_UNEXPECTED_ERROR;
                }
                else
                {
                    logger.Debug(string.Format("get apiOut OK, rcode:{0}", apiOut.rcode));
                }

                logger.Debug("FileWebApiController UploadFile... end");
            }
            catch (IOException ex1)
            {
                // IOException and all other exceptions are handled the same way: both yield
                // RCODE_UNEXPECTED_ERROR and the same cleanup.
                logger.Error(ex1);

                apiOut = new ApiOutRestFileUploadFile();
                apiOut.rcode = RCODE_UNEXPECTED_ERROR;
                apiOut.rdesc = RDESC_UNEXPECTED_ERROR;

                if (task != null)
                {
                    task.deleteUnfinishedUploadFile();
                    task.resetClientStatus();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);

                apiOut = new ApiOutRestFileUploadFile();
                apiOut.rcode = RCODE_UNEXPECTED_ERROR;
                apiOut.rdesc = RDESC_UNEXPECTED_ERROR;

                if (task != null)
                {
                    task.deleteUnfinishedUploadFile();
                    task.resetClientStatus();
                }
            }

            return apiOut;
        }

        /// <summary>
        /// did and token identify the caller. With filetype "1" the route returns the profile image
        /// of userid: the raw image when rawfile is "1", the thumbnail otherwise. With filetype "2"
        /// it returns filenamefull, either as the stored image from FileBusiness (rawfile "1") or
        /// as the bytes of the file on disk. Any other filetype writes nothing.
        /// </summary>
        [Route(HttpVerbs.Get, "/download_file/")]
        public async Task DownloadFile()
        {
            var data = HttpContext.GetRequestQueryData();

            string did = data.Get("did");
            string token = data.Get("token");
            string userid = data.Get("userid");
            string filetype = data.Get("filetype");
            string rawfile = data.Get("rawfile");

            Userauth userauth = null;
            try
            {
                var userBusiness = new UserBusiness();
                userauth = userBusiness.GetUserauth(did, token);
                if (userauth == null)
                {
                    // Thrown before the downloading flag is set, so there is nothing to clear
                    // here.
                    throw HttpException.Unauthorized();
                }
                // Each branch below that throws clears this flag itself first, because the
                // HttpException catch only rethrows and does not clear it.
                Manager.ClientStatusManager.Instance.setDownloadingfile(userauth.userid, userauth.did, true);

                if (String.Equals(filetype, DOWNLOAD_FILETYPE_PROFILEIMG))
                {
                    var uservoimg = userBusiness.GetUservoimg(userid);
                    if (uservoimg != null)
                    {
                        using (var stream = HttpContext.OpenResponseStream())
                        {
                            Response.ContentType = "image/png";
                            byte[] serviceData;
                            if (String.Equals(rawfile, "1"))
                            {
                                serviceData = uservoimg.raw;
                            }
                            else
                            {
                                serviceData = uservoimg.thumb;
                            }
                            await stream.WriteAsync(serviceData, 0, serviceData.Length);
                        }
                    }
                }
                else if (String.Equals(filetype, DOWNLOAD_FILETYPE_FILE))
                {
                    var filenamefull = data.Get("filenamefull");
                    // The access check uses the authenticated user, not the userid query
                    // parameter, and passes 0 as the third argument.
                    if (!new FileBusiness().CheckFileAccessRight(userauth.userid, filenamefull, 0))
                    {
                        logger.Warn("No access right:" + filenamefull);
                        Manager.ClientStatusManager.Instance.setDownloadingfile(userauth.userid, userauth.did, false);
                        throw HttpException.Unauthorized();
                    }

                    // With rawfile "1", the reply is the thumb field of the stored file image,
                    // served as PNG, not the file on disk.
                    if (String.Equals(rawfile, "1"))
                    {
                        var fileBusiness = new FileBusiness();
                        var fileimg = fileBusiness.GetFileimg(filenamefull);
                        if ((fileimg == null) || (fileimg.thumb == null))
                        {
                            logger.Warn("Fileimg Not exists:" + filenamefull);
                            Manager.ClientStatusManager.Instance.setDownloadingfile(userauth.userid, userauth.did, false);
                            throw HttpException.NotFound();
                        }
                        else
                        {
                            // If the record has a thumbnail but a null idate, nothing is written
                            // and only a warning is logged. The request still completes with no
                            // error status.
                            if (fileimg.idate != null)
                            {
                                using (var stream = HttpContext.OpenResponseStream())
                                {
                                    Response.ContentType = "image/png";
                                    byte[] serviceData = fileimg.thumb;
                                    await stream.WriteAsync(serviceData, 0, serviceData.Length);
                                }
                            }
                            else
                            {
                                logger.Warn("Fileimg idate is null: " + filenamefull);
                            }
                        }
                    }
                    else
                    {
                        FileInfo fileInfo = new FileInfo(filenamefull);
                        if (!fileInfo.Exists)
                        {
                            logger.Warn("File Not exists:" + filenamefull);
                            Manager.ClientStatusManager.Instance.setDownloadingfile(userauth.userid, userauth.did, false);
                            throw HttpException.NotFound();
                        }
                        else
                        {
                            // Copies the file in 1024-byte chunks, so it is never held whole in
                            // memory. Example: a 2500-byte file is read as 1024, 1024 and 452
                            // bytes; then Read returns 0 and the loop ends.
                            using (var stream = HttpContext.OpenResponseStream())
                            {
                                byte[] buffer = new byte[1024];
                                logger.Debug("filenamefull: " + filenamefull);
                                int byteRead = 0;
                                using (FileStream fstream = new FileStream(filenamefull, FileMode.Open, FileAccess.Read))
                                {
                                    int n = fstream.Read(buffer, byteRead, buffer.Length);
                                    while (n > 0)
                                    {
                                        await stream.WriteAsync(buffer, 0, n);

                                        byteRead += n;

                                        n = fstream.Read(buffer, 0, buffer.Length);
                                    }
                                }
                            }
                        }
                    }

                }
                // Reached on success for every filetype, including the cases that wrote nothing.
                Manager.ClientStatusManager.Instance.setDownloadingfile(userauth.userid, userauth.did, false);
            }
            catch (HttpException httpEx)
            {
                // Passes 401 and 404 through unchanged. Without this catch, the general handler
                // below would turn them into 400.
                throw httpEx;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                // userauth is still null if GetUserauth itself threw, and in that case the flag
                // was never set.
                if (userauth != null)
                {
                    Manager.ClientStatusManager.Instance.setDownloadingfile(userauth.userid, userauth.did, false);
                }
                throw HttpException.BadRequest();
            }
        }
    }
}

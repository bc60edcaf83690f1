/*
 * Provides test routes for the embedded server: plain text, a fixed PNG download, a single-file
 * multipart upload, replies delayed by fixed waits, and constant values. Files are read from and
 * written to fixed names relative to the working directory of the process.
 */
using EmbedIO;
using EmbedIO.Routing;
using EmbedIO.WebApi;
using HttpMultipartParser;
using IxdaLin.Data.API;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace IxdaLin.WebApi
{
    class TestWebApiController: WebApiController
    {
        [Route(HttpVerbs.Get, "/hello")]
        public async Task GetHelloBinary()
        {
            using (var writer = HttpContext.OpenResponseText())
            {
                await writer.WriteAsync("Hello!");
            }
        }

        [Route(HttpVerbs.Get, "/download")]
        public async Task GetBinary()
        {
            // If the file is missing, the FileStream constructor throws FileNotFoundException
            // after the response stream has already been opened.
            var fileName = "./test_download.png";

            using (var stream = HttpContext.OpenResponseStream())
            {
                var fileInfo = new FileInfo(fileName);
                using (var fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                using (var ms = new MemoryStream())
                {
                    Response.ContentType = "image/png";

                    // The whole file is buffered in a MemoryStream and then written in one call.
                    fileStream.CopyTo(ms);
                    var serviceData = ms.ToArray();
                    await stream.WriteAsync(serviceData, 0, serviceData.Length);
                }
            }
        }

        [Route(HttpVerbs.Post, "/upload")]
        public async Task<string> UploadFile()
        {

            // Parses the body as multipart form data. Only the first file part is kept, and a
            // request with no file gets a 400.
            var parser = await MultipartFormDataParser.ParseAsync(Request.InputStream);
            var f = parser.Files.FirstOrDefault();
            if (f == null)
            {
                throw HttpException.BadRequest();
            }
            var fileName = f.FileName;
            var data = f.Data;

            // Every upload overwrites the same file, so only the latest upload is kept.
            var savedPath = "./tmpfile001.png";
            using (var memoryStream = new MemoryStream())
            {
                parser.Files.First().Data.CopyTo(memoryStream);
                File.WriteAllBytes(savedPath, memoryStream.ToArray());
            }

            return "file saved";
        }
        [Route(HttpVerbs.Get, "/ping")]
        public async Task<string> TableTennisAsync()
        {
            await Task.Delay(5000);
            return "pong";
        }

        /// <summary>
        /// Deserializes the body as ApiInRestUserLogin and replies after the three-second wait in
        /// saveData.
        /// </summary>
        [Route(HttpVerbs.Post, "/login")]
        public async Task<string> PerformLogin()
        {
            ApiInRestUserLogin data = await this.HttpContext.GetRequestDataAsync<ApiInRestUserLogin>();
            await this.saveData(data);
            return "Data Received";
        }

        private async Task saveData(ApiInRestUserLogin data)
        {
            await Task.Delay(3000);
        }

        [Route(HttpVerbs.Get, "/testresponse")]
        public int GetTestResponse()
        {
            return 12345;
        }

        [Route(HttpVerbs.Get, "/")]
        public string GetBaseResponse()
        {
            return "Base Response";
        }
    }
}

// Stand-in for HttpMultipartParser, which is not available to this build: a small own parser with only the members IxdaLin calls.
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace HttpMultipartParser
{
    /// <summary>A file part of a parsed form; Data holds its bytes (read from position 0).</summary>
    public class FilePart
    {
        public FilePart(string name, string fileName, string contentType, Stream data)
        {
            Name = name;
            FileName = fileName;
            ContentType = contentType;
            Data = data;
        }

        public string Name { get; }
        public string FileName { get; }
        public string ContentType { get; }
        public Stream Data { get; }
    }

    /// <summary>Parses a whole multipart/form-data body; the file parts are kept in memory.</summary>
    public class MultipartFormDataParser
    {
        private MultipartFormDataParser()
        {
        }

        public List<FilePart> Files { get; } = new List<FilePart>();

        public static Task<MultipartFormDataParser> ParseAsync(Stream stream)
        {
            return Task.Run(() =>
            {
                var result = new MultipartFormDataParser();
                var parser = new StreamingMultipartFormDataParser(stream);
                MemoryStream current = null;
                parser.FileHandler += (name, fileName, contentType, disposition, buffer, bytes, partNumber, properties) =>
                {
                    if (partNumber == 0)
                    {
                        current = new MemoryStream();
                        result.Files.Add(new FilePart(name, fileName, contentType, current));
                    }
                    current.Write(buffer, 0, bytes);
                };
                parser.Run();
                foreach (var file in result.Files)
                    file.Data.Position = 0;
                return result;
            });
        }
    }
}

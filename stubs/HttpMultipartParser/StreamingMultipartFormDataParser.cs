// Stand-in for HttpMultipartParser, which is not available to this build: a small own parser with only the members IxdaLin calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace HttpMultipartParser
{
    /// <summary>A form field that is not a file: its name and its value decoded as UTF-8.</summary>
    public class ParameterPart
    {
        public ParameterPart(string name, string data)
        {
            Name = name;
            Data = data;
        }

        public string Name { get; }
        public string Data { get; }
    }

    public delegate void ParameterDelegate(ParameterPart part);

    /// <summary>One chunk of a file part. partNumber counts the chunks of that part from 0.</summary>
    public delegate void FileStreamDelegate(string name, string fileName, string contentType, string contentDisposition,
        byte[] buffer, int bytes, int partNumber, IDictionary<string, string> additionalProperties);

    public delegate void StreamClosedDelegate();

    /// <summary>
    /// Reads a multipart/form-data body from a stream without keeping it in memory. The boundary is taken from the
    /// body's first line ("--boundary"), as no Content-Type header is given. Field parts go to ParameterHandler,
    /// file parts go to FileHandler in chunks of at most BinaryBufferSize bytes (at least one call per file part,
    /// with 0 bytes for an empty file). StreamClosedHandler runs once the closing boundary has been read.
    /// A part is a file when its Content-Disposition has a filename, or when it has a Content-Type other than text/*.
    /// A body that ends before the closing boundary throws InvalidDataException (StreamClosedHandler is not called).
    /// </summary>
    public class StreamingMultipartFormDataParser
    {
        private const int MaxLineLength = 16 * 1024;
        private const int MaxParameterLength = 1024 * 1024;
        private const int BinaryBufferSize = 8192;

        private readonly Stream stream;
        private byte[] buf;
        private int start;
        private int end;
        private bool eof;

        public StreamingMultipartFormDataParser(Stream stream)
        {
            this.stream = stream ?? throw new ArgumentNullException(nameof(stream));
        }

        public ParameterDelegate ParameterHandler { get; set; }
        public FileStreamDelegate FileHandler { get; set; }
        public StreamClosedDelegate StreamClosedHandler { get; set; }

        public void Run()
        {
            int chunkSize = BinaryBufferSize;
            buf = new byte[chunkSize * 2 + 1024];
            start = end = 0;
            eof = false;

            string boundary = null;
            string line;
            while ((line = ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0)
                    continue;
                if (!line.StartsWith("--") || line.Length < 3)
                    throw new InvalidDataException("The body does not start with a multipart boundary line.");
                boundary = line.Substring(2);
                break;
            }
            if (boundary == null)
                throw new InvalidDataException("The body is empty.");

            // Each later boundary follows a line break; a '\r' before the '\n' is dropped from the part's data.
            byte[] delimiter = Encoding.ASCII.GetBytes("\n--" + boundary);
            if (buf.Length < delimiter.Length * 2 + 1)
            {
                // Room for a cut-off delimiter plus new data; keeps the bytes already read after the first line.
                var bigger = new byte[delimiter.Length * 2 + chunkSize];
                Buffer.BlockCopy(buf, start, bigger, 0, end - start);
                end -= start;
                start = 0;
                buf = bigger;
            }

            while (true)
            {
                var headers = ReadHeaders();
                headers.TryGetValue("content-disposition", out string disposition);
                headers.TryGetValue("content-type", out string contentType);
                string dispositionType = "form-data";
                var dispositionParams = ParseHeaderParameters(disposition, ref dispositionType);
                dispositionParams.TryGetValue("name", out string name);
                dispositionParams.TryGetValue("filename", out string fileName);
                dispositionParams.Remove("name");
                dispositionParams.Remove("filename");

                bool isFile = fileName != null ||
                    (contentType != null && !contentType.TrimStart().StartsWith("text/", StringComparison.OrdinalIgnoreCase));

                bool found;
                if (isFile)
                {
                    int partNumber = 0;
                    found = ReadPartData(delimiter, chunkSize, (data, offset, count) =>
                    {
                        var chunk = new byte[count];
                        Buffer.BlockCopy(data, offset, chunk, 0, count);
                        FileHandler?.Invoke(name, fileName, contentType, dispositionType, chunk, count, partNumber++, dispositionParams);
                    });
                    if (partNumber == 0)
                        FileHandler?.Invoke(name, fileName, contentType, dispositionType, new byte[0], 0, 0, dispositionParams);
                }
                else
                {
                    var value = new MemoryStream();
                    found = ReadPartData(delimiter, chunkSize, (data, offset, count) =>
                    {
                        if (value.Length + count > MaxParameterLength)
                            throw new InvalidDataException("A form field is longer than " + MaxParameterLength + " bytes.");
                        value.Write(data, offset, count);
                    });
                    if (found)
                        ParameterHandler?.Invoke(new ParameterPart(name, Encoding.UTF8.GetString(value.ToArray())));
                }
                if (!found)
                    throw new InvalidDataException("The body ended before the closing multipart boundary.");

                // The rest of the boundary line: "--" closes the body, anything else is padding before the next part.
                string rest = ReadLine();
                if (rest == null || rest.StartsWith("--"))
                {
                    StreamClosedHandler?.Invoke();
                    return;
                }
            }
        }

        /// <summary>Header lines up to the empty line, keyed by lower-case name.</summary>
        private Dictionary<string, string> ReadHeaders()
        {
            var headers = new Dictionary<string, string>();
            string line;
            while ((line = ReadLine()) != null && line.Length > 0)
            {
                int colon = line.IndexOf(':');
                if (colon > 0)
                    headers[line.Substring(0, colon).Trim().ToLowerInvariant()] = line.Substring(colon + 1).Trim();
            }
            if (line == null)
                throw new InvalidDataException("The body ended inside a part's headers.");
            return headers;
        }

        /// <summary>
        /// Splits 'type; key=value; key="quoted value"' into the type and the parameters (keys in lower case).
        /// filename*=UTF-8''percent-encoded wins over filename.
        /// </summary>
        private static Dictionary<string, string> ParseHeaderParameters(string header, ref string type)
        {
            var result = new Dictionary<string, string>();
            if (string.IsNullOrEmpty(header))
                return result;
            int i = header.IndexOf(';');
            string first = (i < 0 ? header : header.Substring(0, i)).Trim();
            if (first.Length > 0)
                type = first;
            string extendedFileName = null;
            while (i >= 0 && i < header.Length)
            {
                i++;
                int eq = header.IndexOf('=', i);
                if (eq < 0)
                    break;
                string key = header.Substring(i, eq - i).Trim().ToLowerInvariant();
                int p = eq + 1;
                while (p < header.Length && header[p] == ' ')
                    p++;
                var value = new StringBuilder();
                if (p < header.Length && header[p] == '"')
                {
                    p++;
                    while (p < header.Length && header[p] != '"')
                    {
                        // Only \" and \\ are escapes, so a Windows path such as C:\dir\a.txt stays as it is.
                        if (header[p] == '\\' && p + 1 < header.Length && (header[p + 1] == '"' || header[p + 1] == '\\'))
                            p++;
                        value.Append(header[p]);
                        p++;
                    }
                    i = header.IndexOf(';', p);
                }
                else
                {
                    i = header.IndexOf(';', p);
                    value.Append(i < 0 ? header.Substring(p) : header.Substring(p, i - p));
                }
                string v = value.ToString();
                if (key == "filename*")
                {
                    int q = v.IndexOf("''", StringComparison.Ordinal);
                    extendedFileName = Uri.UnescapeDataString(q >= 0 ? v.Substring(q + 2) : v);
                }
                else if (key.Length > 0)
                {
                    result[key] = key == "filename" ? v : v.Trim();
                }
            }
            if (extendedFileName != null)
                result["filename"] = extendedFileName;
            return result;
        }

        /// <summary>Reads more bytes behind the unread ones; false at the end of the stream.</summary>
        private bool Fill()
        {
            if (eof)
                return false;
            if (start > 0)
            {
                Buffer.BlockCopy(buf, start, buf, 0, end - start);
                end -= start;
                start = 0;
            }
            if (end == buf.Length)
                Array.Resize(ref buf, buf.Length * 2);
            int n = stream.Read(buf, end, buf.Length - end);
            if (n <= 0)
            {
                eof = true;
                return false;
            }
            end += n;
            return true;
        }

        /// <summary>One line without its "\r\n" or "\n", decoded as UTF-8; null at the end of the stream.</summary>
        private string ReadLine()
        {
            int scanned = 0; // bytes after start already searched for '\n'
            while (true)
            {
                int nl = Array.IndexOf(buf, (byte)'\n', start + scanned, end - start - scanned);
                if (nl >= 0)
                {
                    int len = nl - start;
                    if (len > 0 && buf[nl - 1] == '\r')
                        len--;
                    string line = Encoding.UTF8.GetString(buf, start, len);
                    start = nl + 1;
                    return line;
                }
                scanned = end - start;
                if (scanned > MaxLineLength)
                    throw new InvalidDataException("A multipart header line is too long.");
                if (!Fill())
                {
                    if (end == start)
                        return null;
                    string last = Encoding.UTF8.GetString(buf, start, end - start);
                    start = end;
                    return last;
                }
            }
        }

        /// <summary>
        /// Hands the part's bytes to sink in pieces of at most chunkSize, up to the next delimiter, and skips the
        /// delimiter. False when the stream ends first.
        /// </summary>
        private bool ReadPartData(byte[] delimiter, int chunkSize, Action<byte[], int, int> sink)
        {
            while (true)
            {
                int at = IndexOf(buf, start, end, delimiter);
                if (at >= 0)
                {
                    int dataEnd = at > start && buf[at - 1] == '\r' ? at - 1 : at;
                    Emit(dataEnd, chunkSize, false, sink);
                    start = at + delimiter.Length;
                    return true;
                }
                // Keep enough unread bytes for a delimiter that is cut off at the end, plus its possible '\r';
                // before that, hand on only full chunks.
                Emit(end - delimiter.Length, chunkSize, true, sink);
                if (!Fill())
                    return false;
            }
        }

        private void Emit(int upTo, int chunkSize, bool fullChunksOnly, Action<byte[], int, int> sink)
        {
            while (start < upTo && (!fullChunksOnly || upTo - start >= chunkSize))
            {
                int count = Math.Min(chunkSize, upTo - start);
                sink(buf, start, count);
                start += count;
            }
        }

        private static int IndexOf(byte[] data, int from, int to, byte[] pattern)
        {
            byte first = pattern[0];
            for (int i = Array.IndexOf(data, first, from, to - from); i >= 0 && i <= to - pattern.Length;
                 i = Array.IndexOf(data, first, i + 1, to - i - 1))
            {
                int k = 1;
                while (k < pattern.Length && data[i + k] == pattern[k])
                    k++;
                if (k == pattern.Length)
                    return i;
            }
            return -1;
        }
    }
}

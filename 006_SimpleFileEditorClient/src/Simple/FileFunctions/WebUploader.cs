// Members of the product's shared helper library (Simple.FileFunctions.Transfer) that only 006
// calls: a file and its index fields posted to a web address as a multipart form, and a download.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace Simple.FileFunctions.Transfer
{
    public class WebUploadFields
    {
        public string FilePath { get; set; }
        public string Url { get; set; }
        public string[] Names { get; set; }
        public string[] Values { get; set; }

        public static WebUploadFields Build(string filePath, string url, string[] names, string[] values)
        {
            return new WebUploadFields { FilePath = filePath, Url = url, Names = names, Values = values };
        }
    }

    public class WebUploadResult
    {
        public bool Success { get; set; }
        public string ErrorMessage { get; set; } = string.Empty;
        public string Response { get; set; } = string.Empty;
        public int StatusCode { get; set; }
        public WebHeaderCollection Headers { get; set; } = new WebHeaderCollection();

        /// <summary>
        /// The value the server answered under the name: a response header of that name, else a
        /// "name": value pair of a JSON answer or a name=value line of a plain one; empty when none.
        /// </summary>
        public string GetResponseValue(string name)
        {
            var header = Headers[name];
            if (header != null) { return header; }
            var m = Regex.Match(Response ?? string.Empty, "\"" + Regex.Escape(name) + "\"\\s*:\\s*(?:\"((?:[^\"\\\\]|\\\\.)*)\"|([^,}\\s]+))");
            if (m.Success) { return m.Groups[1].Success ? Regex.Unescape(m.Groups[1].Value) : m.Groups[2].Value; }
            m = Regex.Match(Response ?? string.Empty, "^\\s*" + Regex.Escape(name) + "\\s*=(.*)$", RegexOptions.Multiline | RegexOptions.IgnoreCase);
            return m.Success ? m.Groups[1].Value.Trim() : string.Empty;
        }
    }

    public static class WebUploader
    {
        /// <summary>Posts the fields and then the file as multipart/form-data; a status outside 2xx fails.</summary>
        public static WebUploadResult Upload(WebUploadFields fields)
        {
            var result = new WebUploadResult();
            var boundary = "----SimpleUpload" + Guid.NewGuid().ToString("N");
            var request = (HttpWebRequest)WebRequest.Create(fields.Url);
            request.Method = "POST";
            request.ContentType = "multipart/form-data; boundary=" + boundary;
            using (var body = request.GetRequestStream())
            {
                var names = fields.Names ?? new string[0];
                for (var i = 0; i < names.Length; i++)
                {
                    if (string.IsNullOrEmpty(names[i])) { continue; }
                    var value = fields.Values != null && i < fields.Values.Length ? fields.Values[i] ?? string.Empty : string.Empty;
                    Write(body, "--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + names[i] + "\"\r\n\r\n" + value + "\r\n");
                }
                if (!string.IsNullOrEmpty(fields.FilePath))
                {
                    Write(body, "--" + boundary + "\r\nContent-Disposition: form-data; name=\"file\"; filename=\"" + Path.GetFileName(fields.FilePath)
                        + "\"\r\nContent-Type: application/octet-stream\r\n\r\n");
                    using (var file = File.OpenRead(fields.FilePath)) { file.CopyTo(body); }
                    Write(body, "\r\n");
                }
                Write(body, "--" + boundary + "--\r\n");
            }
            HttpWebResponse response;
            try { response = (HttpWebResponse)request.GetResponse(); }
            catch (WebException ex) when (ex.Response is HttpWebResponse)
            {
                response = (HttpWebResponse)ex.Response;
            }
            using (response)
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                result.StatusCode = (int)response.StatusCode;
                result.Headers = response.Headers;
                result.Response = reader.ReadToEnd();
            }
            result.Success = result.StatusCode >= 200 && result.StatusCode < 300;
            if (!result.Success) { result.ErrorMessage = "The upload to " + fields.Url + " failed: HTTP " + result.StatusCode + " " + result.Response; }
            return result;
        }

        /// <summary>
        /// Saves what the address answers into the destination: a folder gets the file under the
        /// address's own name. Returns an error message, or an empty string.
        /// </summary>
        public static string Download(string url, string destinationPath)
        {
            var target = destinationPath;
            if (Directory.Exists(destinationPath))
            {
                var name = Path.GetFileName(new Uri(url).LocalPath);
                target = Path.Combine(destinationPath, string.IsNullOrEmpty(name) ? "download" : name);
            }
            try
            {
                using (var client = new WebClient()) { client.DownloadFile(url, target); }
                return string.Empty;
            }
            catch (WebException ex)
            {
                if (File.Exists(target) && new FileInfo(target).Length == 0) { File.Delete(target); }
                return "The download of " + url + " failed: " + ex.Message;
            }
        }

        private static void Write(Stream stream, string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}

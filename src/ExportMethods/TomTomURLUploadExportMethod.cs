/*
 * Posts a stream to a URL as a multipart form field named "file", using the given file name and an
 * octet-stream content type. It blocks until the response arrives and throws SystemException on
 * any non-success status.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.IO;

namespace FenvaVia.ExportMethods
{
    class TomTomURLUploadExportMethod
    {
        void Upload(string actionUrl, Stream paramFileStream, string fileName)
        {
            HttpContent fileStreamContent = new StreamContent(paramFileStream);
            fileStreamContent.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
            using (var client = new HttpClient())
            {
                using (var formData = new MultipartFormDataContent())
                {
                    // Two minutes, so that an upload over a slow connection can finish.
                    client.Timeout = new TimeSpan(0, 2, 0);
                    formData.Add(fileStreamContent, "file", fileName);
                    // Result blocks the calling thread; a timeout or network error surfaces here
                    // as an exception.
                    var response = client.PostAsync(actionUrl, formData).Result;
                    // For example, a 404 or a 500 response prints the failure and throws.
                    if (!response.IsSuccessStatusCode)
                    {
                        Console.WriteLine("Upload unsuccessful");
                        throw new SystemException();
                    }
                    Console.WriteLine("Upload successful");

                    response.Content.ReadAsStreamAsync();
                }
            }
        }

    }
}

/*
 * Logs each request and rewrites each response in the ASP.NET Core pipeline. The request body is
 * read and logged before the rest of the pipeline runs. Response.Body is then swapped for a
 * MemoryStream, so whatever later middleware writes can be read back, replaced and logged before
 * it is copied to the real stream. A 401 becomes status 200, with a JSON error envelope built by
 * GetUnAutherizedReason. Any other response has its text passed through ConvertToTurkish and
 * written back. Both helpers leave the buffer at position 0 so the copy sends the whole rewritten
 * body, and the finally block always restores the original stream.
 */
using Microsoft.Extensions.Primitives;
using NetOpenX.Rest.Core.Helper;
using TalroVia.Models;

namespace TalroVia.Helpers
{
    public class RequestResponseLoggingMiddleware
    {
        /// <summary>
        /// The rest of the pipeline, called once per request from Invoke.
        /// </summary>
        private readonly RequestDelegate _next;
        public RequestResponseLoggingMiddleware(RequestDelegate next)
        {
            _next = next;
        }
        public async Task Invoke(HttpContext context)
        {
            // Kept so the rewritten bytes can be copied to the real client stream and so the
            // property can be restored afterwards.
            var originalBodyStream = context.Response.Body;
            // Runs before _next so the body is logged before anything downstream consumes it.
            string requestAsText = await GetRequestAsTextAsync(context.Request);
            LogMe.Add("Invoke req : " + requestAsText, LogType.Debug);
            // Everything downstream writes lands in this buffer; await using disposes it when
            // Invoke ends, after the copy.
            await using var responseBody = new MemoryStream();
            context.Response.Body = responseBody;

            try
            {
                await _next(context);
                if (context.Response.StatusCode == 401)
                {
                    // The status is changed before any bytes reach originalBodyStream, while
                    // headers can still be altered.
                    context.Response.StatusCode = 200;
                    string info = await GetUnAutherizedReason(context.Response);
                    LogMe.Add("Invoke res : " + info, LogType.Debug);
                    // This copies from the current position, so it relies on the helper having
                    // reset the buffer to 0; otherwise nothing would be sent.
                    await responseBody.CopyToAsync(originalBodyStream);
                }
                else
                {
                    string responseAsText = await GetResponseAsTextAsync(context.Response);
                    LogMe.Add("Invoke res : " + responseAsText, LogType.Debug);
                    await responseBody.CopyToAsync(originalBodyStream);
                }
            }
            finally
            {
                // Runs even if _next throws, in which case nothing was copied to the client
                // stream.
                context.Response.Body = originalBodyStream;
            }
        }
        private async Task<string> GetRequestAsTextAsync(HttpRequest request)
        {
            // Buffering makes the body seekable, so rewinding it after the read lets later
            // middleware read it again from the start.
            request.EnableBuffering();
            var reader = new StreamReader(request.Body);
            string bodyText = await reader.ReadToEndAsync();
            bodyText = "body = " + bodyText;
            request.Body.Position = 0;
            // For example, a POST to /api/x?a=1 logs "https host/api/x ?a=1 body = {...}".
            return $"{request.Scheme} {request.Host}{request.Path} {request.QueryString} {bodyText}";
        }
        private async Task<string> GetResponseAsTextAsync(HttpResponse response)
        {
            var stream = response.Body;
            // leaveOpen keeps the buffer usable after the reader is disposed in the finally block,
            // because Invoke still copies from it.
            var reader = new StreamReader(stream, leaveOpen: true);
            string modifiedResponse;
            try
            {
                stream.Seek(0, SeekOrigin.Begin);
                var responseText = await reader.ReadToEndAsync();
                modifiedResponse = responseText.ConvertToTurkish();
                // Reset the stream position to the beginning for writing
                stream.Seek(0, SeekOrigin.Begin);
                // Clear the stream before writing the modified response
                stream.SetLength(0);
                // Write the modified response back to the stream
                using var writer = new StreamWriter(stream, leaveOpen: true);
                // The writer also leaves the stream open; the flush pushes the text into the
                // buffer before its length is read for ContentLength.
                await writer.WriteAsync(modifiedResponse);
                await writer.FlushAsync();
                // Set content length to match the modified response length
                response.ContentLength = stream.Length;
                // IMPORTANT: Reset the position to the beginning again before returning
                stream.Seek(0, SeekOrigin.Begin);
                return modifiedResponse;
            }
            finally
            {
                reader.Dispose();
            }
        }
        private async Task<string> GetUnAutherizedReason(HttpResponse response)
        {
            var stream = response.Body;
            // Fallback language when the downstream response carries no usable "lang" header.
            var lang = "ENUS";
            // Reads a header set by downstream code on the response, not the request.
            var headerLang = response.Headers.FirstOrDefault(x => x.Key == "lang");
            if (headerLang.isAssigned() && ((string)headerLang.Value).isAssigned())
            {
                lang = headerLang.Value;
            }
            // Removed so the language hint is not sent to the client.
            response.Headers.Remove("lang");
            var reader = new StreamReader(stream, leaveOpen: true);

            string modifiedResponse;
            try
            {
                stream.Seek(0, SeekOrigin.Begin);
                var responseText = await reader.ReadToEndAsync();
                string returnInfo = responseText;
                // This stays 101 unless a case below changes it; an empty body with no
                // WWW-Authenticate header gives code 101 with an empty message.
                int writeCode = 101;
                if (returnInfo.isAssigned())
                {
                    // Body "101" gives the localized text with code 101. Body "102" gives code 102
                    // with an empty message. Any other text is converted and kept with code 101.
                    if (returnInfo == "101")
                    {
                        returnInfo = LanguagesHelper.GetLang(lang, 7503, TemelsetModule.nmDorlevel);
                    }
                    else if (returnInfo == "102")
                    {
                        writeCode = 102;
                        returnInfo = "";
                    }
                    else
                    {
                        returnInfo = returnInfo.ConvertToTurkish();
                    }
                }
                else if (response.Headers.WWWAuthenticate.Count > 0)
                {
                    var tokenMessage = response.Headers.WWWAuthenticate[0];
                    if (tokenMessage.Contains("invalid_token"))
                    {
                        if (tokenMessage.Contains("expire"))
                        {
                            returnInfo = "";
                            writeCode = 103;
                        }
                        else
                        {
                            returnInfo = LanguagesHelper.GetLang(lang, 7503, TemelsetModule.nmDorlevel);
                        }
                    }
                }
                // The reply is always one failed result holding exactly one message.
                BaseMobileERPResponse<object> errRes = new BaseMobileERPResponse<object>();
                errRes.Result = false;
                errRes.Messages = new ResponseMessage[] { new ResponseMessage() { Code = writeCode, Message = returnInfo } };
                modifiedResponse = NtMblJSonSerializer<BaseMobileERPResponse<object>>.Serialize(errRes);

                // Reset the stream position to the beginning for writing
                stream.Seek(0, SeekOrigin.Begin);
                // Clear the stream before writing the modified response
                stream.SetLength(0);
                // Write the modified response back to the stream
                using var writer = new StreamWriter(stream, leaveOpen: true);
                await writer.WriteAsync(modifiedResponse);
                await writer.FlushAsync();
                // Set content length to match the modified response length
                response.ContentLength = stream.Length;
                // Set explicitly because the body is now the serialized envelope, whatever type
                // downstream declared.
                response.ContentType = "application/json";
                // IMPORTANT: Reset the position to the beginning again before returning
                stream.Seek(0, SeekOrigin.Begin);
                return modifiedResponse;
            }
            finally
            {
                reader.Dispose();
            }
        }
    }
}

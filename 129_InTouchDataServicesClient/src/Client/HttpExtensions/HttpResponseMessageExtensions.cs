/*
 * These extensions turn a pending HttpResponseMessage task into a result without throwing. At each
 * stage (getting the response, checking its status, reading the body, deserializing), a failure
 * logs a warning with the elapsed time and gives a default value. ReadFromContent parses JSON with
 * Newtonsoft, ReadPrimitiveFromContent converts the text with the type's TypeDescriptor converter,
 * and ReadStatusCodeAndRawContent returns the status and raw body without a success check. The
 * caller's Stopwatch is shared across these steps: WarnFailure and ReportAnswer stop it before
 * logging, so it must be running when the request starts.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Velnonor.Logging;
using InTouch.Logging;
using Newtonsoft.Json;

namespace InTouch.DataServicesClient.Client.HttpExtensions
{
    public static class HttpResponseMessageExtensions
    {
        public static async Task<T> ReadFromContent<T>(this Task<HttpResponseMessage> responseTask, Uri uri,
            Stopwatch sw, ILogger logger)
            where T : class
        {
            return await DeserializeResponseContent(responseTask, uri, sw, logger,
                content => DeserializeContentStringTo(uri, sw, logger, DefaultDeserializer<T>, content), default(T));
        }

        public static async Task<T> ReadPrimitiveFromContent<T>(this Task<HttpResponseMessage> responseTask, Uri uri,
            Stopwatch sw, ILogger logger)
        {
            return await DeserializeResponseContent(responseTask, uri, sw, logger,
                content => DeserializeContentStringTo(uri, sw, logger, DefaultPrimitiveDeserializer<T>, content),
                default(T));
        }

        public static async Task<(HttpStatusCode, string)> ReadStatusCodeAndRawContent(
            this Task<HttpResponseMessage> responseTask, Uri uri,
            Stopwatch sw, ILogger logger)
        {
            return await ResponseStatusCodeAndRawContent(responseTask, uri, sw, logger);
        }


        /// <summary>
        /// The continuation runs once responseTask ends, whether it succeeded or not. A missing
        /// response or a non-success status returns defaultValue; otherwise the body string goes to
        /// the deserialization delegate, which handles its own errors.
        /// </summary>
        private static async Task<T> DeserializeResponseContent<T>(Task<HttpResponseMessage> responseTask, Uri uri,
            Stopwatch sw, ILogger logger, Func<string, T> deserialization, T defaultValue)
        {
            return await responseTask.ContinueWith(o =>
            {
                var response = ReadResponseFromTask(uri, sw, logger, o);
                if (response == null)
                    return defaultValue;

                if (EnsureResponseSuccess(uri, sw, logger, response) == false)
                    return defaultValue;

                var content = ReadStringFromResponseContent(uri, sw, logger, response);

                return deserialization(content);
            });
        }

        private static async Task<(HttpStatusCode, string)> ResponseStatusCodeAndRawContent(
            Task<HttpResponseMessage> responseTask, Uri uri, Stopwatch sw, ILogger logger)
        {
            // A missing response is reported as InternalServerError with null content; any real
            // status, success or not, passes through with its body.
            return await responseTask.ContinueWith(o =>
            {
                var response = ReadResponseFromTask(uri, sw, logger, o);
                if (response == null)
                    return (HttpStatusCode.InternalServerError, null);

                var content = ReadStringFromResponseContent(uri, sw, logger, response);

                return (response.StatusCode, content);
            });
        }

        private static HttpResponseMessage ReadResponseFromTask(Uri uri, Stopwatch sw, ILogger logger,
            Task<HttpResponseMessage> o)
        {
            // Inside the caller's continuation o has already completed, so blocking on .Result
            // only waits for this short continuation. A faulted or canceled task is logged and
            // becomes null.
            return o.ContinueWith(responseTask =>
            {
                if (responseTask.IsFaulted == false && responseTask.IsCanceled == false)
                    return responseTask.Result;

                WarnFailure(uri, sw, logger, $"Could not read response from task", responseTask.Exception);

                return null;
            }).Result;
        }

        private static bool EnsureResponseSuccess(Uri uri, Stopwatch sw, ILogger logger, HttpResponseMessage response)
        {
            if (response.IsSuccessStatusCode)
                return true;

            WarnFailure(uri, sw, logger, $"Request failed with code {response.StatusCode}", null);

            return false;
        }

        private static string ReadStringFromResponseContent(Uri uri, Stopwatch sw, ILogger logger,
            HttpResponseMessage response)
        {
            // This blocks until the body has been read; a failed or canceled read is logged and
            // yields null, which is then handed to the deserializer.
            return response.Content.ReadAsStringAsync().ContinueWith(readTask =>
            {
                if (readTask.IsCanceled == false && readTask.IsFaulted == false)
                    return readTask.Result;

                WarnFailure(uri, sw, logger, $"Could not read content string", readTask.Exception);

                return null;
            }).Result;
        }

        private static T DeserializeContentStringTo<T>(Uri uri, Stopwatch sw, ILogger logger,
            Func<string, T> deserializer, string content)
        {
            // Any exception from the deserializer, including one raised by null content, is logged
            // and turned into default(T). The response time is reported only when deserialization
            // succeeds.
            try
            {
                var result = deserializer(content);

                ReportAnswer(uri, sw, logger);

                return result;
            }
            catch (Exception ex)
            {
                WarnFailure(uri, sw, logger, $"Could deserialize content into T", ex);
                return default(T);
            }
        }

        private static T DefaultDeserializer<T>(string content)
        {
            return JsonConvert.DeserializeObject<T>(content);
        }

        private static T DefaultPrimitiveDeserializer<T>(string content)
        {
            // The type's converter parses the raw text, so "42" read as int gives 42; text it
            // cannot convert throws, and the try block in DeserializeContentStringTo catches that.
            var converter = TypeDescriptor.GetConverter(typeof(T));
            return (T) converter.ConvertFromString(content);
        }

        private static void WarnFailure(Uri uri, Stopwatch sw, ILogger logger, string reason, Exception ex)
        {
            // Stopping first fixes the duration that gets logged; stopping an already stopped
            // watch changes nothing.
            sw.Stop();
            Logging.LogFormatters.LogHttpClientWarn(logger, uri, sw.ElapsedMilliseconds, reason, ex);
        }

        private static void ReportAnswer(Uri uri, Stopwatch sw, ILogger logger)
        {
            sw.Stop();
            Logging.LogFormatters.LogHttpClientResponse(logger, uri, sw.ElapsedMilliseconds);
        }
    }
}

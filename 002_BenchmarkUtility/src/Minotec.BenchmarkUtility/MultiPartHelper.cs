/*
 * Builds a multipart/form-data POST body in memory and writes it to an HttpWebRequest.
 * BuildRequestMultiPart draws a random boundary and sets the method, content type and length on
 * the request. It then has GetMultipartFormData turn each dictionary entry into one part. Byte
 * arrays and streams become octet-stream file parts whose file name is the key, and every other
 * value is written as text through its string form. WriteEncoded encodes all header and text
 * content with the shared m_Encoding, while file bytes are copied unchanged.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Net;
using System.Text;
using System.Collections.Generic;

namespace Minotec.BenchmarkUtility
{
    class MultiPartHelper
    {
        /// <summary>
        /// Shared by all callers, so changing it changes how every part header and text value is
        /// encoded.
        /// </summary>
        public static Encoding m_Encoding = Encoding.UTF8;

        #region Multipart web request
        public static void BuildRequestMultiPart(HttpWebRequest request, Dictionary<string, object> postParameters)
        {
            string formDataBoundary = GetRandomBoundary();

            request.Method = "POST";
            request.ContentType = "multipart/form-data; boundary=" + formDataBoundary;

            // Build data
            byte[] formData = GetMultipartFormData(postParameters, formDataBoundary);

            // The whole body is built first so that its exact byte count can be set here, before
            // the request stream is opened.
            request.ContentLength = formData.Length;

            using (Stream requestStream = request.GetRequestStream())
            {
                requestStream.Write(formData, 0, formData.Length);
                requestStream.Close();
            }

        }

        //Resulting multipart http stream
        private static byte[] GetMultipartFormData(Dictionary<string, object> postParameters, string boundary)
        {
            Stream formDataStream = new System.IO.MemoryStream();
            string formItemString;

            foreach (KeyValuePair<string, object> param in postParameters)
            {
                if (param.Value is byte[])
                {
                    byte[] fileBytes = param.Value as byte[];
                    string fileName = param.Key;

                    // For key "report" with a 3-byte array and boundary "Ab12", this writes
                    // "--Ab12" and a Content-Disposition line with name and filename both
                    // "report". It follows with the octet-stream type and a blank line, then the 3
                    // bytes, then a closing CRLF.
                    formItemString = string.Format("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"; filename=\"{2}\";\r\nContent-Type: application/octet-stream\r\n\r\n", boundary, param.Key, fileName);
                    WriteEncoded(formDataStream, formItemString);
                    formDataStream.Write(fileBytes, 0, fileBytes.Length);
                    WriteEncoded(formDataStream, "\r\n");
                }
                else if (param.Value is Stream)
                {
                    Stream file = param.Value as Stream;
                    string fileName = param.Key;

                    formItemString = string.Format("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"; filename=\"{2}\";\r\nContent-Type: application/octet-stream\r\n\r\n", boundary, param.Key, fileName);
                    WriteEncoded(formDataStream, formItemString);

                    byte[] bytes = new byte[4096];
                    int read = 4096;

                    // Rewinds the stream so its full content is sent even if it was read before,
                    // which requires a seekable stream.
                    file.Position = 0;
                    // Copies in 4096-byte chunks until Read returns 0.
                    do
                    {
                        read = file.Read(bytes, 0, bytes.Length);
                        if (read > 0)
                        {
                            formDataStream.Write(bytes, 0, read);
                        }
                    } while (read > 0);

                    WriteEncoded(formDataStream, "\r\n");
                }
                else
                {
                    // Non-file values go through string.Format, so they are sent as their ToString
                    // text, and a null value gives an empty part body.
                    formItemString = string.Format("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"\r\n\r\n{2}\r\n",
                        boundary,
                        param.Key,
                        param.Value);
                    WriteEncoded(formDataStream, formItemString);
                }
            }

            // The closing delimiter is the boundary with two extra dashes, which marks the end of
            // the body.
            string footer = "--" + boundary + "--\r\n";
            WriteEncoded(formDataStream, footer);

            // Rewinds before copying the buffered body into an array sized to the stream's length.
            formDataStream.Position = 0;
            byte[] formData = new byte[formDataStream.Length];
            formDataStream.Read(formData, 0, formData.Length);
            formDataStream.Close();

            return formData;
        }

        private static void WriteEncoded(Stream formDataStream, string str)
        {
            byte[] buffer = m_Encoding.GetBytes(str);

            formDataStream.Write(buffer, 0, buffer.Length);
        }


        private static string GetRandomBoundary()
        {
            // Boundary characters come only from this set of letters and digits, none of which
            // needs quoting in the content type header.
            string chars = "012346789ABCDEFGHJKLMNPQRTUVWXYZabcdefghjkmnpqrtuvwxyz";
            // How long should the boundary be?
            int iLength = 16;

            Random rand = new Random();
            string s = string.Empty;
            for (int i = 0; i < iLength; i++)
            {
                // Picks one character at a random index on each pass, which gives a 16-character
                // boundary.
                s += chars.Substring(rand.Next(chars.Length), 1);
            }
            return s;
        }
        #endregion
    }
}

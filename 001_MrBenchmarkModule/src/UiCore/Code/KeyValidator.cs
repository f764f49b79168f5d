/*
 * Decides which edition a license key unlocks and returns that decision as a small Features XML
 * tree. A key whose base64 hash appears in the watermark set is classed Developer at once. Any
 * other key must pass a format check, stay out of the disabled set and carry product code "3D11".
 * It is then optionally checked online and run through the per-type checksum, IsKeyValidAdvanced
 * or IsKeyValidPro. The online messenger is built once in the constructor and reused by every
 * ValidateKey call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Xml.Linq;

using Minotec.BenchmarkUtility;

namespace UiCore.Code
{
    class KeyValidator
    {
        /// <summary>
        /// Created and given its server URLs in the constructor; ValidateKey skips online checking
        /// when this is null.
        /// </summary>
        IOnlineMessenger m_OnlineMessenger;

        /// <summary>
        /// Base64 key hashes matched against LicenseKey.GetBase64Hash; a matching key fails the
        /// offline path before its checksum is tried. HashSet uses its default comparer, so the
        /// match is exact and case-sensitive.
        /// </summary>
        HashSet<string> m_DisabledKeys = new HashSet<string>() {
#region Disabled Keys
            "dWVqfYcyBvpwZOjhJppQmNhlXPg=",
            "4WK08/2MCY64UzSkIiLtoI7sL5o=",
            "7XplFfYVtJHqCCCcGyLm7bG0LSw=",
            "kSgNdHXCKftalr0aEJ2mqAMwI+c=",
            "rXkI4HPButXmW4oqhNc/FY8H+p4=",
            "i/1UbG1MqP3O1U/q4Lksfo+pXa8=",
            "WiyHuYYVPGzpfVqelwEp/s3Pggo=",
#endregion
        };

        /// <summary>
        /// Hashes matched the same way as m_DisabledKeys; a match makes ValidateKey return
        /// Developer without any format, product-code or checksum test.
        /// </summary>
        HashSet<string> m_Watermarks = new HashSet<string>() {
#region Developer Watermarks Keys
            "w51CE9uaVmItJ55t1lVNEh+Z/ok=",
            "m9SHYNABW74nd7pPd6zvkLp1ROo=",
            "qJqujozZlPiNHmb6yV1fOZ3e0oY=",
            "mzdwVUjqILM+l7HxKDP5YsElCy8=",
            "FZuTc9NKKW0ZLGgK5YIthTqHlnI=",
            "/q91kghMZuybVtT9BbCWp10Oc84=",
            "lxAJx6b+hGkdOhw66no6+8j+o5c=",
            "kTE1eAkXLcCdVUBWcLJWI+vRmr8=",
            "ArR+T+Avfgwt3VV2d8CcU926jR0=",
            "5dapy6NuDKp7mmMV1ykfgA7eXWo=",
            "jZjtbcp0bZu7aQR+yqsC4O0NBfY=",
            "fQSUsTP62rISHVkiStTfRUV2zVk=",
            "xqMfi0IQOpMgfTXVxtWV2+CqamQ=",
            "bZVZYHnwbTaZB1yqDp/IiVNUN5M=",
            "G8xSbxd7RHbRI0cIhleIN2CZ7RU=",
            "TQCvkAgkpLfuqMUGzdSOQ3I0K/s=",
            "xtg6om3PUG7mmKmaj/LnseFvEUo=",
            "S/dotA8OfIDQcwLR4BvHmAOmEmk=",
            "Y39KQtqdrfgzzHgIcNBSXiwP+Y0=",
            "HEahPC9gMIZCBNW7LB+voICSBuw=",
#endregion
        };

        /// <summary>
        /// Registers one messaging endpoint for each ServerChoice, so later RequestVerifyKey calls
        /// go to whichever server the messenger is set to use.
        /// </summary>
        public KeyValidator()
        {
            m_OnlineMessenger = BenchmarkUtilityFactory.CreateOnlineMessenger();
            m_OnlineMessenger.SetUrl(ServerChoice.Official, "http://results.example/messaging/3dm11");
            m_OnlineMessenger.SetUrl(ServerChoice.Development, "http://staging.example/messaging/3dm11");
            m_OnlineMessenger.SetUrl(ServerChoice.Localhost, "http://localhost/messaging/3dm11");
        }

        /// <summary>
        /// Returns Edition as "Developer", "Advanced", "Professional", "Basic" or the empty string,
        /// where empty means rejected. uiMessage and infoUrl stay empty unless an online check
        /// runs.
        /// </summary>
        public XElement ValidateKey(string rawKey, bool validateOnline,
            string benchmarkVersion, string systemInfoVersion, string locale,
            out string uiMessage, out string infoUrl)
        {
            uiMessage = "";
            infoUrl = "";

            var key = new LicenseKey(rawKey);

            string type = "Basic";
            string watermark = "";

            // Checked first, so a watermark key wins even when its format or product code would
            // fail the later tests.
            watermark = GetWatermark(key);
            if (watermark.Length > 0)
            {
                type = "Developer";
                watermark = "";
            }
            else if (key.IsFormatValid() && !IsDisabled(key) && key.GetProductCode() == "3D11")
            {
                // Reached only for a well-formed, non-disabled key with product code "3D11"; every
                // other non-watermark key ends with an empty edition.
                bool serverValid = false;
                bool keyValid = false;

                // If validateOnline is true but no messenger exists, serverValid stays false, and
                // a Professional key is then rejected below.
                if (validateOnline && m_OnlineMessenger != null)
                {
                    // The online request sends the SHA-512 hash, while the disabled and watermark
                    // lookups use GetBase64Hash.
                    serverValid = m_OnlineMessenger.RequestVerifyKey(key.GetSHA512Base64Hash(), "",
                        benchmarkVersion, systemInfoVersion, locale, out keyValid, out int remainingActivations, out uiMessage, out infoUrl);
                    if (!serverValid)
                    {
                        // Replaces any server-supplied message, so the user sees only the
                        // connection hint when the request itself fails.
                        uiMessage = "Online verification failed. Please verify that there is a working internet connection and try again.";
                    }
                }

                // The Advanced branch ignores serverValid and keyValid, so an online failure does
                // not block an Advanced key.
                if (key.GetTypeCode() == "ADV" && IsKeyValidAdvanced(key))
                {
                    type = "Advanced";
                }
                else if (key.GetTypeCode() == "PRO" && IsKeyValidPro(key)
                    && (!validateOnline || (serverValid && keyValid)))
                {
                    // Needs the Pro checksum and, when validating online, both a reachable server
                    // and a server verdict that the key is valid.
                    type = "Professional";
                }
                else
                {
                    // A "3D11" key with another type code, or one failing its checksum, lands
                    // here. "Basic" is only kept by the Developer path, which overwrites it
                    // anyway.
                    type = "";
                }
            }
            else
            {
                type = "";
            }

            // Output shape: Features containing two Feature elements, each with a Name (Edition,
            // then Watermark) and a Value.
            var features = new XElement("Features");
            var feature1 = new XElement("Feature");
            var name1 = new XElement("Name");
            name1.Value = "Edition";
            feature1.Add(name1);
            var value1 = new XElement("Value");
            value1.Value = type;
            feature1.Add(value1);
            features.Add(feature1);

            var feature2 = new XElement("Feature");
            var name2 = new XElement("Name");
            name2.Value = "Watermark";
            feature2.Add(name2);
            var value2 = new XElement("Value");
            value2.Value = watermark;
            feature2.Add(value2);
            features.Add(feature2);

            return features;
        }

        /// <summary>
        /// Nine positions of the key's index array must equal values derived from other positions,
        /// reduced modulo the alphabet size. Indices up to 23 are read, so the array needs at least
        /// 24 entries.
        /// </summary>
        bool IsKeyValidAdvanced(LicenseKey key)
        {
            var idx = key.GetLegacyIndices();
            var n = key.GetAlphabetSize();

            var i1 = ((287 + idx[15] + idx[2] + idx[5] - idx[18]) ^ idx[16]) % n;
            var i6 = (611 + idx[13] + idx[23] + idx[20] - idx[0]) % n;
            var i7 = ((574 + idx[3] + idx[21] + idx[23] - idx[20]) ^ idx[15]) % n;
            var i8 = ((932 + idx[18] + idx[13] + idx[0] - idx[5]) ^ idx[2] ^ idx[3]) % n;
            var i10 = (773 + idx[16] + idx[0] + idx[18] - idx[21]) % n;
            var i11 = (616 + idx[23] + idx[5] + idx[16] - idx[2]) % n;
            var i12 = ((805 + idx[3] + idx[13] + idx[20] - idx[15]) ^ idx[5]) % n;
            var i17 = (463 + idx[2] + idx[3] + idx[20] - idx[0]) % n;
            var i22 = ((388 + idx[21] + idx[18] + idx[16] - idx[13]) ^ idx[15]) % n;

            // The key passes only if all nine derived positions match; one mismatch rejects it.
            return ((idx[1] == i1 && idx[6] == i6 && idx[7] == i7 && idx[8] == i8 && idx[10] == i10 &&
                idx[11] == i11 && idx[12] == i12 && idx[17] == i17 && idx[22] == i22));
        }

        /// <summary>
        /// Same scheme as IsKeyValidAdvanced with ten checked positions, reading indices up to 28,
        /// so at least 29 entries are needed.
        /// </summary>
        bool IsKeyValidPro(LicenseKey key)
        {
            var idx = key.GetLegacyIndices();
            var n = key.GetAlphabetSize();

            var i0 = ((738 + idx[10] + idx[9] + idx[7] - idx[2]) ^ idx[25]) % n;
            var i8 = (349 + idx[1] + idx[18] + idx[10] - idx[18]) % n;
            var i12 = ((991 + idx[28] + idx[22] + idx[18] - idx[7]) ^ idx[19]) % n;
            var i13 = ((311 + idx[19] + idx[2] + idx[1] - idx[6]) ^ idx[28] ^ idx[24]) % n;
            var i14 = (486 + idx[3] + idx[24] + idx[20] - idx[20]) % n;
            var i15 = (902 + idx[20] + idx[28] + idx[19] - idx[24]) % n;
            var i16 = ((670 + idx[6] + idx[3] + idx[9] - idx[3]) ^ idx[10]) % n;
            var i21 = (297 + idx[4] + idx[2] + idx[24] - idx[1]) % n;
            var i26 = ((437 + idx[7] + idx[4] + idx[6] - idx[4]) ^ idx[9]) % n;
            var i27 = (981 + idx[25] + idx[22] + idx[25] - idx[22]) % n;

            return ((idx[0] == i0 && idx[8] == i8 && idx[12] == i12 && idx[13] == i13 &&
                idx[14] == i14 && idx[15] == i15 && idx[16] == i16 && idx[21] == i21 &&
                idx[26] == i26 && idx[27] == i27));
        }

        bool IsDisabled(LicenseKey key)
        {
            var hash = key.GetBase64Hash();
            return m_DisabledKeys.Contains(hash);
        }

        string GetWatermark(LicenseKey key)
        {
            // Returns "DEV" for a watermark hash and "" otherwise; ValidateKey tests only the
            // length of the result.
            var hash = key.GetBase64Hash();
            if (!m_Watermarks.Contains(hash))
                return "";
            else
                return "DEV";
        }
    }
}

/*
 * Saves an object to a file as indented JSON and loads it back. Either step can pass the text
 * through EncryptUtils' string DES methods, with a fixed integer seed as the key. The decrypt flag
 * used on load must match the encrypt flag used on save.
 */
using System;
using System.Text;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Converters;

namespace ImageTool
{
    public class JsonUtils
    {
        private const int DefaultSeed = 0x574C414E; //WLAN

        public static void SaveToFile(string path, object data, bool encrypt)
        {
            //// Add Directory
            string folder = Path.GetDirectoryName(path);
            // An empty directory part, as with a bare file name, means the current directory, so
            // nothing is created.
            if (folder.Length > 0 && !Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }

            //// Serialize
            string text = null;
            string json = JsonConvert.SerializeObject(data, Formatting.Indented);

            //// Encrypt
            if (encrypt)
            {
                text = EncryptUtils.Encrypt(json, JsonUtils.DefaultSeed);
            }
            else
            {
                text = json;
            }

            //// Write
            using (StreamWriter writer = new StreamWriter(path, false, Encoding.Default))
            {
                writer.Write(text);
            }
        }

        public static object LoadFromFile(string path, Type type, bool decrypt)
        {
            object ret = null;

            // A missing file returns null instead of throwing.
            if (File.Exists(path))
            {
                //// Load
                string text = null;
                string json = null;
                using (StreamReader reader = new StreamReader(path, Encoding.Default))
                {
                    text = reader.ReadToEnd();
                }

                //// Decrypt
                if (decrypt)
                {
                    json = EncryptUtils.Decrypt(text, JsonUtils.DefaultSeed);
                }
                else
                {
                    json = text;
                }

                //// Deserialize
                ret = JsonConvert.DeserializeObject(json, type);
            }

            return ret;
        }
    }
}

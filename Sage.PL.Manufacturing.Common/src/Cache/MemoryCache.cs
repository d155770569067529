/*
 * Keeps a string-keyed cache in the inherited cache dictionary and persists it to a file with
 * DataContractSerializer, so a later run can read it back. The constructor only makes sure the
 * file exists. LoadCache must be called to fill the cache from that file, and SaveToFile
 * overwrites the file with the current contents. Loading and saving do not throw: a save error
 * returns false and a load error leaves an empty cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Runtime.Serialization;

namespace Sage.PL.Manufacturing.Common.Cache
{
    public class MemoryCache<TValue> : Lorvomex.Common.Defs.MemoryCache<String, TValue>
    {
        private readonly String _filePath;

        public MemoryCache(String filePath)
        {
            this._filePath = filePath;
            try
            {
                if (!File.Exists(_filePath))
                {
                    // Creates an empty file and closes it at once.
                    using (File.Create(_filePath)) { }
                }
            }
            catch { }
        }

        public Boolean SaveToFile()
        {
            try
            {
                //Długo trwa przy serializacji jednak zapewnia, że po wyłączeniu programu
                //ponowne uruchomienie będzie działało na wcześniej zapisanym cache
                MemoryStream memoryStream = new MemoryStream();
                DataContractSerializer serializer = new DataContractSerializer(typeof(Dictionary<String, TValue>));
                // The whole dictionary is serialized in memory first, so a serialization error
                // leaves the existing file untouched.
                serializer.WriteObject(memoryStream, this.cache);
                Byte[] cache = memoryStream.ToArray();

                return ByteArrayToFile(this._filePath, cache);
            }
            catch { return false; }
        }

        private Boolean ByteArrayToFile(String fileName, Byte[] byteArray)
        {
            try
            {
                // FileMode.Create truncates an existing file, so it holds only the latest
                // snapshot.
                using (var fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                {
                    fs.Write(byteArray, 0, byteArray.Length);
                    return true;
                }
            }
            catch { return false; } 
        }

        public void LoadCache()
        {
            try
            {
                //czyta cache z pliku
                Byte[] data = File.ReadAllBytes(this._filePath);
                // Any failure here, e.g. a missing, empty or corrupt file, is caught and replaces
                // the cache with an empty dictionary, dropping the entries held before.
                this.cache = this.FromByteArray<Dictionary<String, TValue>>(data);
            }
            catch { this.cache = new Dictionary<String, TValue>(); }
        }

        private T FromByteArray<T>(byte[] data)
        {
            if (data == null)
                return default(T);

            DataContractSerializer serializer = new DataContractSerializer(typeof(T));
            using (MemoryStream ms = new MemoryStream(data))
            {
                return (T)serializer.ReadObject(ms);
            }
        }

        public Boolean TryGetValue(String key, out TValue value)
        {
            return this.cache.TryGetValue(key, out value);
        }
    }
}

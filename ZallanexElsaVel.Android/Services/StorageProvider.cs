/*
 * Stores JSON objects, text and raw bytes as files under one folder, taken from ELSAVEL_HOME or
 * else an ElsaVel folder in local application data. Each public method maps its relative path
 * through GetPersonalPath. Reads return null when the path is empty or the file is missing, and
 * writes create the needed folders first. HttpCaller.Download pairs GetFileNameFromUrl with
 * StoreBytes to save downloads by file name.
 */
using System;
using System.IO;
using ElsaVel.BusinessLogic.Storage.Interfaces;
using Newtonsoft.Json;

namespace ElsaVel.Droid.Services
{
    public class StorageProvider : IStorageProvider
    {
        private readonly string _folder;

        public StorageProvider()
        {
            _folder = Environment.GetEnvironmentVariable("ELSAVEL_HOME");
            if (string.IsNullOrEmpty(_folder))
            {
                _folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ElsaVel");
            }
        }

        public void Store(object item, string path)
        {
            File.WriteAllText(Create(path), JsonConvert.SerializeObject(item));
        }

        public void Remove(string path)
        {
            if (Exists(path))
            {
                File.Delete(GetPersonalPath(path));
            }
        }

        public T Retrieve<T>(string path) where T : class
        {
            // A missing file gives null instead of throwing; an existing file with invalid JSON
            // still throws.
            return Exists(path) ? JsonConvert.DeserializeObject<T>(LoadText(path)) : null;
        }

        public void StoreBytes(byte[] bytes, string path)
        {
            File.WriteAllBytes(Create(path), bytes);
        }

        public Stream Retrieve(string path)
        {
            // The caller owns the returned stream and must dispose it.
            return Exists(path) ? File.OpenRead(GetPersonalPath(path)) : null;
        }

        public DateTime GetModifiedDateTime(string path)
        {
            return File.GetLastWriteTimeUtc(GetPersonalPath(path));
        }

        public bool Exists(string path)
        {
            return !string.IsNullOrEmpty(path) && File.Exists(GetPersonalPath(path));
        }

        public string GetFileNameFromUrl(string url)
        {
            // Keeps only the last path segment and ignores the query; a URL whose path ends in
            // /img/logo.png?v=2 gives logo.png.
            return Path.GetFileName(new Uri(url).AbsolutePath);
        }

        public string GetPersonalPath(string fileName)
        {
            return string.IsNullOrEmpty(fileName) ? null : Path.Combine(_folder, fileName);
        }

        public string LoadText(string filename)
        {
            return Exists(filename) ? File.ReadAllText(GetPersonalPath(filename)) : null;
        }

        private string Create(string path)
        {
            var fullPath = GetPersonalPath(path);
            // Relative paths may include subfolders; CreateDirectory makes any that are missing
            // and accepts ones that already exist.
            Directory.CreateDirectory(Path.GetDirectoryName(fullPath));
            return fullPath;
        }
    }
}

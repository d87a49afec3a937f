/*
 * Path-based storage of objects, raw bytes and text, with existence and modified-time checks plus
 * file-name and personal-path helpers.
 */
using System;
using System.IO;

namespace ElsaVel.BusinessLogic.Storage.Interfaces
{
    public interface IStorageProvider
    {
        void Store(object item, string path);

        void Remove(string path);

        /// <summary>
        /// The class constraint lets null be returned for T.
        /// </summary>
        T Retrieve<T>(string path)
            where T : class;

        void StoreBytes(byte[] bytes, string path);

        /// <summary>
        /// Returns a raw Stream rather than a typed object.
        /// </summary>
        Stream Retrieve(string path);

        DateTime GetModifiedDateTime(string path);

        bool Exists(string path);
        string GetFileNameFromUrl(string url);
        string GetPersonalPath(string fileName);
        string LoadText(string filename);
    }
}

/*
 * Checks a file's MD5 digest against an expected string. Verify reads the whole file, hashes it
 * and compares the hex text.
 */
using System;
using System.Security.Cryptography;
using System.IO;

namespace Taskulon.UpdaterBlock
{
    public class MD5Check
    {
        private string _hash;
        private string _file;

        public MD5Check(string file, string hash)
        {
            _hash = hash;
            _file = file;
        }

        public bool Verify()
        {
            MD5CryptoServiceProvider serviceProvider = new MD5CryptoServiceProvider();
            if (File.Exists(_file))
            {
                FileStream stream = File.OpenRead(_file);
                Byte[] hash = serviceProvider.ComputeHash(stream);
                stream.Close();
                // BitConverter gives text like "0A-1B"; removing dashes leaves uppercase "0A1B",
                // and the comparison below is case-sensitive, so a lowercase expected hash fails.
                string result = BitConverter.ToString(hash).Replace("-", "");
                
                if (result == _hash)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                // A missing file returns false rather than throwing.
                return false;
            }
        }
    }
}

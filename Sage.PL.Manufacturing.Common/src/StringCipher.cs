/*
 * EncryptString and DecryptString convert a UTF-16 string to Base64 Rijndael ciphertext and back.
 * Key and IV are derived with PasswordDeriveBytes from the password and a salt built from its
 * length, so both calls need the same password. WriteParams packs strings into one length-prefixed
 * string, encoding the last item with EncodeDecode. DecryptString returns "" on failure, the
 * packing helpers return "-1", and EncryptString lets exceptions through.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Security.Cryptography;

namespace Sage.PL.Manufacturing.Common
{
    public static class StringCipher
    {
        public static string EncryptString(string InputText, string Password = "<PASSWORD>")
        {
            RijndaelManaged RijndaelCipher = new RijndaelManaged();

            byte[] PlainText = System.Text.Encoding.Unicode.GetBytes(InputText);
            // The salt is the password length as ASCII digits, e.g. a 10-character password gives
            // the bytes of "10".
            byte[] Salt = Encoding.ASCII.GetBytes(Password.Length.ToString());

            PasswordDeriveBytes SecretKey = new PasswordDeriveBytes(Password, Salt);

            // The first 32 derived bytes are the key and the next 16 the IV; DecryptString takes
            // them in the same order to get the same pair.
            ICryptoTransform Encryptor = RijndaelCipher.CreateEncryptor(SecretKey.GetBytes(32), SecretKey.GetBytes(16));
            MemoryStream memoryStream = new MemoryStream();
            CryptoStream cryptoStream = new CryptoStream(memoryStream, Encryptor, CryptoStreamMode.Write);
            cryptoStream.Write(PlainText, 0, PlainText.Length);
            cryptoStream.FlushFinalBlock();
            byte[] CipherBytes = memoryStream.ToArray();
            memoryStream.Close();
            cryptoStream.Close();

            return Convert.ToBase64String(CipherBytes);
        }

        public static string DecryptString(string InputText, string Password = "<PASSWORD>")
        {
            string DecryptedText = "";
            try
            {

                RijndaelManaged RijndaelCipher = new RijndaelManaged();



                byte[] EncryptedData = Convert.FromBase64String(InputText);

                byte[] Salt = Encoding.ASCII.GetBytes(Password.Length.ToString());



                PasswordDeriveBytes SecretKey = new PasswordDeriveBytes(Password, Salt);



                ICryptoTransform Decryptor = RijndaelCipher.CreateDecryptor(SecretKey.GetBytes(32), SecretKey.GetBytes(16));

                MemoryStream memoryStream = new MemoryStream(EncryptedData);

                CryptoStream cryptoStream = new CryptoStream(memoryStream, Decryptor, CryptoStreamMode.Read);

                // Padding only adds bytes, so the plaintext never exceeds the ciphertext length
                // and this buffer is large enough.
                byte[] PlainText = new byte[EncryptedData.Length];

                // A single Read may return fewer bytes than the full plaintext, so it reads on
                // until the stream ends.
                int DecryptedCount = 0, ReadCount;
                while ((ReadCount = cryptoStream.Read(PlainText, DecryptedCount, PlainText.Length - DecryptedCount)) > 0)
                    DecryptedCount += ReadCount;



                memoryStream.Close();

                cryptoStream.Close();



                DecryptedText = System.Text.Encoding.Unicode.GetString(PlainText, 0, DecryptedCount);
            }
            catch
            {
                // Bad Base64, a wrong password or corrupt data end here, giving the same result as
                // decrypting an empty string.
                DecryptedText = "";
            }

            return DecryptedText; 

        }

        public static string EncodeDecode(string value, bool encode)
        {
            string output = string.Empty;

            try
            {
                if (encode == true)
                {
                    // Each UTF-16 code unit becomes its decimal value padded to three digits, e.g.
                    // "Ab" gives 065098; decoding assumes every code is below 1000.
                    foreach (int character in value.ToCharArray())
                    { output += character.ToString("D3"); }
                }
                else //decode
                {
                    for (int i = 0; i < value.Length; i++)
                    {
                        // Every third position starts a group, e.g. 065098 gives 65 and 98, back
                        // to "Ab". A length not divisible by 3 makes Substring throw and returns
                        // "-1".
                        if ((i % 3 == 0))
                        {
                            char code = (char)Convert.ToInt16(value.Substring(i, 3));
                            output += code.ToString();
                        }
                    }
                }
            }
            catch { output = "-1"; }
            return output;
        }

        public static string WriteParams(List<string> parameters)
        {
            string output = string.Empty;
            try
            {
                // The first item has no prefix, middle items get a two-digit length prefix, and
                // the last is encoded first. For example, X, ab, c gives X02ab03099. An empty list
                // throws here and returns "-1".
                output += parameters[0];

                for (int i = 1; i < parameters.Count; i++)
                {
                    if (i != parameters.Count - 1)
                    {
                        output += parameters[i].Length.ToString("D2");
                        output += parameters[i];
                    }
                    else
                    {
                        //Zakodowany password
                        string encoded = EncodeDecode(parameters[i], true);
                        output += encoded.Length.ToString("D2");
                        output += encoded;
                    }
                }
            }
            catch { output = "-1"; }
            return output;
        }
    }
}

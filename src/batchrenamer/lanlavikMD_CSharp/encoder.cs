/*
 * Encrypts and decrypts text with Rijndael, using the RijndaelManaged defaults, either as Base64
 * strings or as files holding UTF-16 text. Every method derives its key and IV the same way from
 * the password, through PasswordDeriveBytes salted with the ASCII digits of the password's length.
 * Because of this, text written by one method is read back by its partner given the same password.
 * EncryptString pairs with DecryptString, and save_data_file pairs with read_data_file, which
 * returns the decrypted text split into non-empty lines. No state is kept between calls.
 */
using System;
using System.Data;
using System.Security.Cryptography;
using System.IO;
using System.Text;


namespace batchrenamer
{
    class encoder
    {
        public string EncryptString(string InputText, string Password)
        {
            RijndaelManaged RijndaelCipher = new RijndaelManaged();
           // encoding method : first array, then convert to string
            byte[] PlainText = System.Text.Encoding.Unicode.GetBytes(InputText.ToString());
            // The salt is the password length written as ASCII digits. For example, a 6-character
            // password gives the single byte for "6", and a 12-character one gives the two bytes
            // for "12".
            byte[] Salt = Encoding.ASCII.GetBytes(Password.Length.ToString());
            PasswordDeriveBytes SecretKey = new PasswordDeriveBytes(Password, Salt);
            // The first 32 derived bytes become the key and the next 16 the IV. Every other method
            // takes them in this same order, so swapping the two calls in one place would make its
            // output unreadable to the others.
            ICryptoTransform Encryptor = RijndaelCipher.CreateEncryptor(SecretKey.GetBytes(32), SecretKey.GetBytes(16));
            MemoryStream memoryStream = new MemoryStream();
            CryptoStream cryptoStream = new CryptoStream(memoryStream, Encryptor, CryptoStreamMode.Write);
            cryptoStream.Write(PlainText, 0, PlainText.Length);
            // FlushFinalBlock writes the padded last block, so the memory buffer must be copied
            // only after it or the ciphertext would be cut short.
            cryptoStream.FlushFinalBlock();
            byte[] CipherBytes = memoryStream.ToArray();
            memoryStream.Close();
            cryptoStream.Close();
            string EncryptedData = Convert.ToBase64String(CipherBytes);
            System.Windows.Forms.MessageBox.Show("EncryptedString : " + EncryptedData);
            return (EncryptedData);
        }
        public string DecryptString(string InputText, string Password)
        {
            RijndaelManaged RijndaelCipher = new RijndaelManaged();
            byte[] EncryptedData = Convert.FromBase64String(InputText);
            byte[] Salt = Encoding.ASCII.GetBytes(Password.Length.ToString());

            PasswordDeriveBytes SecretKey = new PasswordDeriveBytes(Password, Salt);
            ICryptoTransform Decryptor = RijndaelCipher.CreateDecryptor(SecretKey.GetBytes(32), SecretKey.GetBytes(16));
            MemoryStream memoryStream = new MemoryStream(EncryptedData);
            CryptoStream cryptoStream = new CryptoStream(memoryStream, Decryptor, CryptoStreamMode.Read);
            // Padding makes ciphertext longer than its plaintext, so a buffer the size of the
            // ciphertext is enough, and DecryptedCount then trims it.
            byte[] PlainText = new byte[EncryptedData.Length];
            int DecryptedCount = cryptoStream.Read(PlainText, 0, PlainText.Length);
            memoryStream.Close();
            cryptoStream.Close();
            // Encoding.Unicode must match the encoding EncryptString used, or the characters come
            // out wrong.
            string DecryptedData = Encoding.Unicode.GetString(PlainText, 0, DecryptedCount);
            return DecryptedData;
        }
        public string[] read_data_file(string FileName, string Password)
        {
            RijndaelManaged RijndaelCipher = new RijndaelManaged();
            System.IO.FileStream fs = null;

            if (System.IO.File.Exists(FileName))
            {
                try
                {
                    fs = new System.IO.FileStream(FileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
                    int read_bytes = 0;
                    byte[] read_data = new byte[100];
                    int bytes_count = 0;
                    // This first pass only counts the file's bytes, 100 at a time, so the decrypt
                    // buffer can be sized. The file is then reopened to decrypt from its start.
                    while (true)
                    {
                        bytes_count = fs.Read(read_data, 0, read_data.Length);
                        if (bytes_count == 0) { break; }
                        read_bytes += bytes_count;
                    }
                    fs.Close();
                    // now we have a total amount ans can read the file completely :P
                    fs = new System.IO.FileStream(FileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);

                    byte[] Salt = Encoding.ASCII.GetBytes(Password.Length.ToString());
                    PasswordDeriveBytes SecretKey = new PasswordDeriveBytes(Password, Salt);
                    ICryptoTransform Decryptor = RijndaelCipher.CreateDecryptor(SecretKey.GetBytes(32), SecretKey.GetBytes(16));

                    CryptoStream cs = new CryptoStream(fs, Decryptor, CryptoStreamMode.Read);
                    byte[] decr_data = new byte[read_bytes];
                    // The encrypted file's length bounds the plaintext length, so read_bytes gives
                    // enough room.
                    int decrypted_bytes = cs.Read(decr_data, 0, read_bytes);
                    cs.Close();
                    fs.Close();
                    char[] splitchar = {'\r','\n'};
                    // Splitting on both \r and \n with empty entries removed drops blank lines, so
                    // "a\r\n\r\nb" becomes ["a","b"].
                    string[] tmp_arr = Encoding.Unicode.GetString(decr_data, 0, decrypted_bytes).Split(splitchar, StringSplitOptions.RemoveEmptyEntries);
                    decr_data = null;
                    return tmp_arr;
                }
                catch (Exception)
                {
                    // Any exception while reading or decrypting, such as a padding error under a
                    // different password, is returned as null, the same result as a missing file.
                    return null;
                }
                finally
                {
                }
            }
            return null;
        }
        public void save_data_file(string FileContent, string FileDestination, string Password)
        {
            RijndaelManaged RijndaelCipher = new RijndaelManaged();
            // FileMode.Create replaces any existing file at FileDestination.
            System.IO.FileStream fs = new System.IO.FileStream(FileDestination, System.IO.FileMode.Create, System.IO.FileAccess.Write);

            byte[] Salt = Encoding.ASCII.GetBytes(Password.Length.ToString());
            PasswordDeriveBytes SecretKey = new PasswordDeriveBytes(Password, Salt);
            ICryptoTransform Encryptor = RijndaelCipher.CreateEncryptor(SecretKey.GetBytes(32), SecretKey.GetBytes(16));

            CryptoStream crstream = new CryptoStream(fs, Encryptor, CryptoStreamMode.Write);

            byte[] PlainText = System.Text.Encoding.Unicode.GetBytes(FileContent);
            crstream.Write(PlainText, 0, PlainText.Length);

            // Closing the crypto stream writes the final padded block; without it the file would
            // lack its last block and read_data_file could not decrypt it.
            crstream.Close();
            crstream.Dispose();


            fs.Close();
            fs.Dispose();
            PlainText = null;
            FileContent = null;
        }
    }
}

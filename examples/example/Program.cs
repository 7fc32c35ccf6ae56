/*
 * Exercises the encoder and updater from the command line: it encrypts the text and decrypts it
 * again, writes the text to a password-protected data file and prints its lines back, then prints
 * the update check's answer.
 */
using System;

namespace batchrenamer
{
    // Runs each job on the arguments in order: TEXT PASSWORD DATA_FILE CURRENT_VERSION REG_KEY
    class Program
    {
        static void Main(string[] args)
        {
            encoder enc = new encoder();
            string encrypted = enc.EncryptString(args[0], args[1]);
            Console.WriteLine("encrypted : " + encrypted);
            Console.WriteLine("decrypted : " + enc.DecryptString(encrypted, args[1]));
            enc.save_data_file(args[0], args[2], args[1]);
            foreach (string line in enc.read_data_file(args[2], args[1]))
                Console.WriteLine("data file line : " + line);
            Console.WriteLine("update check : " + new updater().check_update(args[3], args[4]));
        }
    }
}

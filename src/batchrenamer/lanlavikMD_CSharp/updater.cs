/*
 * Asks an update server about the current version and registration key, reads its
 * newline-separated key=value reply and acts on the status it reports. Status 0 yields an error
 * text carrying the server's msg, and status 2 deletes license.dat from the application folder.
 * Status 1 either reports that no update is available or, when an update is flagged, asks the user
 * and opens the download site in the browser. Failures come back as an error string instead of an
 * exception, and status 2, the upgrade prompt and unrecognised statuses all return null.
 */
using System;
using System.Net;
using System.Security.Cryptography;
using System.IO;


namespace batchrenamer
{
    class updater
    {
        public string blaat = null;
        private string lic_file_key = "LICENSE_FILE_KEY_PLACEHOLDER";
        private string data_dir = System.Windows.Forms.Application.StartupPath + "\\data";
        public string check_update(string current_version, string reg_key)
        {
            System.Net.WebClient client = new System.Net.WebClient();
            string ret_val = null;
            try
            {
                // DownloadString blocks until the whole reply has arrived, and any network error
                // jumps to the catch below.
                string req = client.DownloadString("http://updates.example/tools/update.pl?key=" + reg_key + "&curver=" + current_version);
                char[] splitchar = { '\n' };
                string[] response = req.Split(splitchar);
                // These defaults apply when a key is absent from the reply, so a reply with no
                // status line is treated as status 0.
                string status = "0";
                string emsg = "";
                string msg = null;
                string iupdate = "";
                string new_version = "";
                string url = "";
                foreach (string line in response)
                {
                    // Each Substring strips its key prefix; "status=1" minus 7 characters gives
                    // "1". A key repeated in the reply keeps its last value.
                    if (line.StartsWith("status="))
                    {
                        status = line.Substring(7, line.Length - 7);
                    }
                    if (line.StartsWith("update="))
                    {
                        iupdate=line.Substring(7, line.Length - 7);
                    }
                    if (line.StartsWith("updateurl=")) {
                     url = line.Substring(10, line.Length - 10);
                    }
                    if (line.StartsWith("msg="))
                    {
                        emsg = line.Substring(4,line.Length-4);
                    }
                    if (line.StartsWith("new_version="))
                    {
                        new_version = line.Substring(12, line.Length - 12);
                    }
                    if (line.StartsWith("iu="))
                    {
                        msg = line.Substring(3, line.Length - 3);
                    }
                }
                // Only status and update choose the branch. Any status other than 0, 1 or 2, or
                // status 1 with another update value, leaves ret_val null.
                if (status=="0") {
                    ret_val = "error : "+emsg;
                } else
                if (status == "2")
                {
                    // erase license file
                    if (System.IO.File.Exists(System.IO.Path.Combine(System.Windows.Forms.Application.StartupPath, "license.dat")))
                    {
                        // Status 2 removes the license file if it exists and returns null, giving
                        // the caller no message.
                        System.IO.File.Delete(System.IO.Path.Combine(System.Windows.Forms.Application.StartupPath, "license.dat"));

                    }
                }
                else
                    if ((status == "1") && (iupdate == "0"))
                    {
                        ret_val = "no update available";
                    } else
                        if ((status == "1") && (iupdate == "1"))
                        {
                            // ret_val stays null whichever button the user picks.
                            if (System.Windows.Forms.MessageBox.Show("A new version of LanlaVik (v" + new_version + ") is available for download, do you want to upgrade now?", "Upgrade available", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question, System.Windows.Forms.MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.ServiceNotification) == System.Windows.Forms.DialogResult.Yes)
                            {
                                System.Diagnostics.ProcessStartInfo processStartInfo = new System.Diagnostics.ProcessStartInfo("http://www.updates.example");
                                // UseShellExecute lets the shell open the address in the default
                                // browser instead of starting it as a program.
                                processStartInfo.UseShellExecute = true;
                                System.Diagnostics.Process.Start(processStartInfo);
                            }
                        }
                return ret_val;
            }
            catch (Exception e)
            {
                // Any failure inside the try, including a license file that cannot be deleted, is
                // reported as a connection failure with the exception's message.
                ret_val = "could not connect to update server : " + e.Message;
                return ret_val;
            }
            finally
            {
            }
        }
    }
}

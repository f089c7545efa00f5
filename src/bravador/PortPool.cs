/*
 * Picks a port for the calling process from a caller-supplied, semicolon-separated list, choosing
 * one that no running process has claimed. Claims are recorded as "port=processID" entries joined
 * by ';' in one file in the application's base directory, written through Util.EncryptString and
 * read back with Util.DecryptString. GetAvailablePort first recycles the file, dropping entries
 * whose process is no longer running. It then reads the file again, takes the first listed port
 * with no entry and appends the caller's claim. The file path lives in a static field set by the
 * constructor, so a PortPool must be constructed before any call.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace bravador
{
    public class PortPool
    {
        /// <summary>
        /// Static, so every instance shares the path; each constructor call sets it again to the
        /// same file.
        /// </summary>
        private static string filePath;

        public PortPool()
        {
            filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "norlemex_pool.config");
        }

        public string GetAvailablePort(string poolString, int currentProcessID)
        {
            string nextPort = null;
            string newPoolString = "";

            string[] availablePortList = poolString.Split(';');
            RecyclePoolData();
            string storedPoolString = ReadPoolData();
            if (availablePortList.Length == 0)
            {
                return null;
            }

            // ReadPoolData returns null only when the file is missing, has no lines or cannot be
            // read. The caller then takes the first listed port and starts a fresh pool with its
            // own claim.
            if (storedPoolString == null)
            {
                nextPort = availablePortList[0];
                string addPoolString = nextPort + "=" + currentProcessID;
                WritePoolData(addPoolString);
            }
            else
            {
                string[] poolEntries = Util.DecryptString(storedPoolString).Split(';');
                List<string> allocatedPorts = new List<string>();

                // Existing entries are copied unchanged into the new pool string, while their
                // ports are collected as taken.
                foreach (string entry in poolEntries)
                {
                    string[] info = entry.Split('=');
                    allocatedPorts.Add(info[0]);

                    if (!newPoolString.Equals(""))
                    {
                        newPoolString += ";";
                    }

                    newPoolString += entry;
                }

                // Example: list "9001;9002;9003" with stored "9001=1200" and process 1200 still
                // running gives taken {9001}. The method then picks 9002 and writes
                // "9001=1200;9002=" followed by the caller's ID.
                foreach (string availablePort in availablePortList)
                {
                    if (!allocatedPorts.Contains(availablePort))
                    {
                        nextPort = availablePort;
                        break;
                    }
                }

                // When every listed port is taken, nextPort stays null, the pool is written back
                // unchanged and null is returned.
                if (nextPort != null)
                {
                    if (!newPoolString.Equals(""))
                    {
                        newPoolString += ";";
                    }

                    newPoolString += (nextPort + "=" + currentProcessID);
                }

                WritePoolData(newPoolString);
            }

            return nextPort;
        }

        /// <summary>
        /// Keeps only entries whose process ID is still running. An entry that cannot be parsed, or
        /// whose process is gone, is dropped.
        /// </summary>
        private void RecyclePoolData()
        {
            string storedPoolString = ReadPoolData();
            string newPoolString = "";
            if (storedPoolString != null)
            {
                string[] poolEntries = Util.DecryptString(storedPoolString).Split(';');
                foreach (string entry in poolEntries)
                {
                    string[] info = entry.Split('=');

                    bool isRunning = false;
                    try
                    {
                        // Int32.Parse on a non-numeric ID, a missing part after '=', or
                        // GetProcessById for an ID with no process all throw, and each lands in
                        // the catch below as not running.
                        using (Process process = Process.GetProcessById(Int32.Parse(info[1])))
                        {
                            isRunning = !process.HasExited;
                        }
                    }
                    catch (Exception ex)
                    {
                        isRunning = false;
                    }
                    if (isRunning)
                    {
                        if (!newPoolString.Equals(""))
                        {
                            newPoolString += ";";
                        }

                        newPoolString += entry;
                    }
                }
            }

            // The file is rewritten on every call, even when nothing was dropped or no file
            // existed before.
            WritePoolData(newPoolString);
        }

        private string ReadPoolData()
        {
            string[] data = null;

            try
            {
                if (File.Exists(filePath))
                {
                    data = File.ReadAllLines(filePath);
                }
            }
            catch (Exception ex)
            {
                Util.WriteDebug(ex.Message);
                Util.WriteDebug(ex.StackTrace);
            }

            // Only the first line is used; WritePoolData writes the pool as a single line.
            if (data != null && data.Length >= 1)
            {
                return data[0];
            }
            else
            {
                return null;
            }
        }

        private void WritePoolData(string poolData)
        {
            try
            {
                // Overwrites the whole file. A failure is only logged, so the caller's claim may
                // go unrecorded while its port is still returned.
                StreamWriter sw = new StreamWriter(filePath, false);
                sw.WriteLine(Util.EncryptString(poolData));
                sw.Close();
            }
            catch (Exception ex)
            {
                Util.WriteDebug(ex.Message);
                Util.WriteDebug(ex.StackTrace);
            }
        }

        private void DeletePoolData()
        {
            // Unlike the other file helpers, this one does not catch exceptions.
            File.Delete(filePath);
        }
    }
}

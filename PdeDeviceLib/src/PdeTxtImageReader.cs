/*
 * Parses a text dump of device registers into a two-dimensional object table exposed through Data.
 * OpenDevice reads the whole file and picks a layout from its first line: a probe trace parsed
 * into space-separated rows, or a tab-separated table. That table has a twelve-row header block, a
 * column-name line and one line per register, with ReadHeader or ReadHeaderDiff filling its header
 * rows. The reader stays open until CloseDevice.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace PdeDeviceLib
{
    public class PdeTxtImageReader : IDeviceReader
    {
        private StreamReader reader;
        private string txtFile;
        private object[,] data = new object[0, 0];

        public PdeTxtImageReader(string fileName)
        {
            txtFile = fileName;
            reader = null;
        }

        public object[,] Data
        {
            get
            {
                return data;
            }
        }

        public string GetDeviceFileName()
        {
            return txtFile;
        }

        public List<PdeDevRegister> GetPdeDevRegisterList() { return null; }
        public byte[] GetEepromHeader() { return null; }
        public List<PdeCsrEepromAddrPair> GetCrsToEepromAddrMap() { return null; }

        public PdeDeviceAccessStatus OpenDevice(ref PdeDevice dev)
        {
            string[] csrList = new string[0];
            PdeDeviceAccessStatus status = PdeDeviceAccessStatus.INVALID;

            // Opened here and closed only by CloseDevice, which the error path below also calls.
            reader = new StreamReader(txtFile);
            string content = reader.ReadToEnd();
            String content2 = content;

            //try to read probe file first
            string[] lines = content2.Split('\n');
            // Splitting on '\n' alone leaves a trailing '\r' on lines of CRLF files; the later
            // Trim calls remove it.
            int count = 0;
            // Probe table: one row per file line and at most 14 columns; rows past the last parsed
            // line stay null.
            data = new object[lines.Length, 14];

            //PROBE!!
            if (lines[0].StartsWith("***Probe Mode Trace"))
            {
                int x = 0;
                for (int i = 1; i < lines.GetLength(0); i++)
                {
                    string line = lines[i].Trim();
                    
                    // Blank lines and lines starting with '*', '+', '-' or "Iteration" are skipped
                    // without using a row.
                    if ((!line.Equals("")) && (!line.StartsWith("*")) &&
                        (!line.StartsWith("+")) && (!line.StartsWith("-")) && 
                        (!line.StartsWith("Iteration")))
                    {
                        if (line.StartsWith("Device"))
                        {
                            // Only the text between the first colon and any second colon is kept,
                            // alone in column 0 of its own row.
                            string[] temp = line.Split(':'); 
                            data[x++, 0] = temp[1].Trim();
                            continue;
                        }

                        // Each non-empty space-separated token goes into the next column, so "A  B
                        // C" gives A, B and C; the empty tokens from doubled spaces are dropped.
                        string[] str = line.Split(' ');

                        int cnt = 0;
                        for (int j = 0; j < str.GetLength(0); j++)
                        {
                            if (!((str[j]).Trim()).Equals(""))
                            {
                                data[x, cnt++] = str[j];
                            }
                        }
                        
                        x++;
                    }
                }
            }

            else
            {

                string[] headerNames = lines[13].Trim().Split('\t');
                int length = headerNames.Length;

                if (length <= 2) {
                    CloseDevice();
                    return PdeDeviceAccessStatus.OPEN_ERROR; 
                }

                // add a row to store header information and a row for the column headers
                data = new object[lines.Length - 2, length];
           
                if (lines[0].StartsWith("Diff"))
                {
                    ReadHeaderDiff(lines);
                }
                else
                {
                    ReadHeader(lines);
                }

                // store header names
                for (int i = 0; i < length; i++)
                {
                    data[12, i] = headerNames[i].Trim();
                }

                // start storing CSR values
                int lineNumber = 15;
                int rowNumber = 13;

                while (lineNumber < lines.Length)
                {
                    try {
                        csrList = lines[lineNumber].Trim().Split('\t');
                        // A line with a different field count leaves its row null, but both
                        // counters still advance to keep rows aligned with lines.
                        if (csrList.Length == length)
                        {
                            for (int i = 0; i < length; i++)
                            {
                                data[rowNumber, i] = csrList[i];
                            }
                        }
                    } catch (Exception e) {
                        Console.WriteLine (e.Message);
                    }
                    lineNumber++;
                    rowNumber++;
                }
            }

            status = PdeDeviceAccessStatus.SUCESS;

            return status;
        }

        public PdeDeviceAccessStatus CloseDevice()
        {
            reader.Close();
            return PdeDeviceAccessStatus.SUCESS;
        }

        public PdeDeviceKey GetDeviceKey()
        {
            return null;
        }

        public void ReadHeader(string[] lines)
        {
            string[] lineContents = new string[0];

            for (int i = 0; i < 12; i++)
            {
                lineContents = (lines[i].Trim()).Split('-');
                data[i, 0] = lineContents[1].Trim();
            }
        }

        public void ReadHeaderDiff(string[] lines)
        {
            string[] lineContents = new string[0];

            for (int i = 1; i < 12; i++)
            {
                lineContents = (lines[i].Trim()).Split(',');
                string[] temp1 = lineContents[0].Trim().Split('-');
                string[] temp2 = lineContents[1].Trim().Split('-');
                data[i-1, 0] = temp1[1].Trim() + "," + temp2[1].Trim();
            }
        }
    }
}

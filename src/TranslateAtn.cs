/*
 * Replaces text inside a binary action file whose strings are UTF-16 runs ending in a null unit,
 * and keeps each string's length fields in step with its new size. mainprocessing reads the whole
 * input file into memory and calls process once per search/replacement pair, each call working on
 * the previous result, and then writes the output file. process finds each match in either byte
 * order, locates its null terminator and the character count before it, rewrites that count, and
 * splices in the replacement. For little-endian strings it also adjusts two byte counts that sit
 * around a "txtu" marker. Messages go to the console in English and, as localized resource
 * strings, to the form given to the constructor.
 */
using System;
using System.IO;
using System.Text;

namespace AtnActionTranslator_Windows
{

    /// <summary>
    /// Only mainprocessing uses instance state, the form and the resource manager; process and the
    /// byte helpers are static and need no instance.
    /// </summary>
    internal class TranslateAtn
    {
        public TranslateAtn(ActionTranslatorForm actiontui)
        {
            atf = actiontui;
        }
        /// <summary>
        /// Looks up the localized messages shown in the form, from the "strings" resource in the
        /// form's assembly.
        /// </summary>
        System.Resources.ResourceManager resmgr = new System.Resources.ResourceManager("AtnActionTranslator_Windows.strings", typeof(ActionTranslatorForm).Assembly);
        /// <summary>
        /// Set by the constructor; every localized progress and error message in mainprocessing is
        /// passed to its printout.
        /// </summary>
        private ActionTranslatorForm atf;
        /// <summary>
		/// Replaces all instances of <paramref name="searchString"/> with <paramref name="replacementString"/>, inside strings only.
		/// </summary>
		public static byte[] process(byte[] buffer, string searchString, string replacementString, bool lenientLittleEndianHandling)
        {
            // matchByteSequence returns true for an empty pattern, so an empty search string would
            // match at every offset.
            if (searchString.Length == 0)
            {
                throw new ArgumentException("Search string must not be empty");
            }
            // The marker's length, 4, also serves as the width of every 32-bit count field in the
            // offset arithmetic below.
            byte[] txtuMarker = Encoding.UTF8.GetBytes("txtu");
            if (txtuMarker.Length != 4)
            {
                throw new Exception("Internal error: Byte-representation of txtu is not 4 bytes!");
            }
            int bufferLength = buffer.Length;
            // Both byte orders are encoded because a string may be stored either way; the checks
            // that follow keep all offsets in whole two-byte units.
            byte[] searchBytesBE = Encoding.BigEndianUnicode.GetBytes(searchString);
            byte[] searchBytesLE = Encoding.Unicode.GetBytes(searchString);
            int searchLength = searchBytesBE.Length;
            if (searchLength != searchBytesLE.Length)
            {
                throw new Exception("Internal error: Big-endian and little-endian UTF-16 encodings of the search string are not the same length!");
            }
            if ((searchLength & 1) != 0)
            {
                throw new Exception("Internal error: UTF-16 encoding of the search string does not have an even number of bytes!");
            }
            byte[] replacementBytesBE = Encoding.BigEndianUnicode.GetBytes(replacementString);
            byte[] replacementBytesLE = Encoding.Unicode.GetBytes(replacementString);
            int replacementLength = replacementBytesBE.Length;
            if (replacementLength != replacementBytesLE.Length)
            {
                throw new Exception("Internal error: Big-endian and little-endian UTF-16 encodings of the replacement string are not the same length!");
            }
            if ((replacementLength & 1) != 0)
            {
                throw new Exception("Internal error: UTF-16 encoding of the replacement string does not have an even number of bytes!");
            }
            // The clone leaves the caller's array untouched. From here on bufferLength is the
            // logical length, and buffer may be longer after growth until it is trimmed at the
            // end.
            buffer = (byte[])buffer.Clone();
            // The bound uses the current logical length, so it moves as replacements grow or
            // shrink the data.
            for (int index = 0; index < bufferLength - searchLength; index++)
            {
                bool matchedBigEndian = false;
                if (matchByteSequence(buffer, index, searchBytesBE))
                {
                    matchedBigEndian = true;
                }
                else if (!matchByteSequence(buffer, index, searchBytesLE))
                {
                    continue;
                }
                int matchStartBE = -1;
                int matchStartLE = -1;
                if (matchedBigEndian)
                {
                    matchStartBE = index;
                }
                else
                {
                    matchStartLE = index;
                }
                // The same text can match both orders one byte apart. For example, "ab" in bytes
                // 00 61 00 62 00 matches big-endian at index and little-endian at index + 1, so
                // both candidates are kept and the count search decides between them.
                if (index + 1 < bufferLength - searchLength)
                {
                    if (matchByteSequence(buffer, index + 1, matchedBigEndian ? searchBytesLE : searchBytesBE))
                    {
                        if (matchedBigEndian)
                        {
                            matchStartLE = index + 1;
                        }
                        else
                        {
                            matchStartBE = index + 1;
                        }
                    }
                }
                int matchEndBE = -1;
                int matchEndLE = -1;
                for (int endIterBEorLE = 0; endIterBEorLE < 2; endIterBEorLE++)
                {
                    bool iterIsBE = endIterBEorLE == 0;
                    int start = iterIsBE ? matchStartBE : matchStartLE;
                    if (start >= 0)
                    {
                        // Stepping two bytes from the match end keeps the search aligned to the
                        // candidate's code units, so a zero high byte followed by a zero low byte
                        // from different units is not taken as a terminator.
                        for (int x = start + searchLength; x < bufferLength - 1; x += 2)
                        {
                            if (buffer[x] == 0 && buffer[x + 1] == 0)
                            {
                                if (iterIsBE)
                                {
                                    matchEndBE = x + 2;
                                }
                                else
                                {
                                    matchEndLE = x + 2;
                                }
                                break;
                            }
                        }
                    }
                }
                // Without a terminator the string's length cannot be computed, so the match is
                // left unchanged.
                if (matchEndBE < 0 && matchEndLE < 0)
                {
                    Console.WriteLine("Match found at index " + index + " of output file, but unable to find the ending null.");
                    continue;
                }
                bool bigEndianMatch = !matchedBigEndian;
                // Bit 1 marks big-endian as settled and bit 2 marks little-endian. An order with
                // no terminator starts out settled, and the backward walk stops when the value
                // reaches 3.
                int resolvedOrders = ((matchEndBE < 0) ? 1 : 0) | ((matchEndLE < 0) ? 2 : 0);
                int lengthMarkerBE = -1;
                int lengthMarkerLE = -1;
                // Walks backward one byte at a time from the count field of the later candidate
                // (at index + 1) and flips the assumed byte order on every step, so each candidate
                // is tested only at every other offset, from four bytes before its own start.
                for (int posBack = index + 1 - txtuMarker.Length; posBack >= 0 && resolvedOrders != 3; posBack--, bigEndianMatch = !bigEndianMatch)
                {
                    int stringEnd = bigEndianMatch ? matchEndBE : matchEndLE;
                    if (stringEnd >= 0)
                    {
                        // A zero code unit right after the candidate count field means the string
                        // cannot begin any earlier, so this order is given up.
                        if (buffer[posBack + txtuMarker.Length] == 0 && buffer[posBack + txtuMarker.Length + 1] == 0)
                        {
                            resolvedOrders |= bigEndianMatch ? 1 : 2;
                            continue;
                        }
                        // len is the byte span from just after the count field to the end,
                        // terminator included. For example, a count at 10 with matchEnd 20 gives
                        // len 6, so the field must hold 3.
                        int len = stringEnd - posBack - txtuMarker.Length;
                        int countedChars = len >> 1;
                        if ((bigEndianMatch ? readBigEndian(buffer, posBack) : readLittleEndian(buffer, posBack)) == countedChars)
                        {
                            resolvedOrders |= bigEndianMatch ? 1 : 2;
                            if (bigEndianMatch)
                            {
                                lengthMarkerBE = posBack;
                            }
                            else
                            {
                                // A little-endian count needs 12 bytes of header before it. Nearer
                                // the start of the buffer, this order is marked settled but no
                                // marker is recorded.
                                if (posBack >= 12)
                                {
                                    if (!lenientLittleEndianHandling)
                                    {
                                        // The expected header is the big-endian byte count at
                                        // posBack - 12, then "txtu" at posBack - 8, then the
                                        // little-endian byte count at posBack - 4. Both byte
                                        // counts equal len + 12.
                                        int expectedEncLengthLE = len + 12;
                                        bool ok = true;
                                        if (readLittleEndian(buffer, posBack - txtuMarker.Length) != expectedEncLengthLE)
                                        {
                                            Console.WriteLine("Possible little-endian string found at offset " + index + ", but little-endian byte count is not the expected value.");
                                            ok = false;
                                        }
                                        else if (readBigEndian(buffer, posBack - 3 * txtuMarker.Length) != expectedEncLengthLE)
                                        {
                                            Console.WriteLine("Possible little-endian string found at offset " + index + ", but big-endian byte count is not the expected value.");
                                            ok = false;
                                        }
                                        else if (!matchByteSequence(buffer, posBack - 2 * txtuMarker.Length, txtuMarker))
                                        {
                                            Console.WriteLine("Possible little-endian string found at offset " + index + ", but signature \"txtu\" not found.");
                                            ok = false;
                                        }
                                        if (!ok)
                                        {
                                            // The little-endian bit was already set above, so a
                                            // failed header check ends the little-endian search
                                            // for this match.
                                            continue;
                                        }
                                    }
                                    lengthMarkerLE = posBack;
                                }
                            }
                        }
                        else if ((bigEndianMatch ? lengthMarkerLE : lengthMarkerBE) >= 0)
                        {
                            break;
                        }
                    }
                }
                // Without a valid count field, the replacement could not keep the length
                // consistent, so the match is skipped.
                if (lengthMarkerBE < 0 && lengthMarkerLE < 0)
                {
                    Console.WriteLine("Unable to find the start of the string for a match at offset " + index + " in output file.");
                    continue;
                }
                // When both orders found a count, the little-endian one is used.
                bool useBigEndian = lengthMarkerLE < 0;
                int matchStart = useBigEndian ? matchStartBE : matchStartLE;
                int matchEnd = useBigEndian ? matchEndBE : matchEndLE;
                int countPosition = useBigEndian ? lengthMarkerBE : lengthMarkerLE;
                byte[] replacementBytes = useBigEndian ? replacementBytesBE : replacementBytesLE;
                int byteDelta = replacementLength - searchLength;
                // This is the new unit count including the terminator. For example, replacing "ab"
                // with "abc" in big-endian, with the count at 10 and matchEnd 20, gives (20 - 10 -
                // 4 + 2) >> 1 = 4.
                int newStringLength = ((matchEnd - countPosition) - txtuMarker.Length + byteDelta) >> 1;
                if (useBigEndian)
                {
                    // The count field lies before matchStart, so the splice below does not move
                    // it.
                    writeBigEndian(newStringLength, buffer, countPosition);
                }
                else
                {
                    writeLittleEndian(newStringLength, buffer, countPosition);
                }
                // If the result no longer fits, capacity doubles until it does. The slack is
                // removed after the loop.
                if ((bufferLength + byteDelta) > buffer.Length)
                {
                    int newLength = buffer.Length;
                    for (; newLength < bufferLength + byteDelta; newLength <<= 1)
                    {
                    }
                    byte[] newBuf = new byte[newLength];
                    Array.Copy(buffer, 0, newBuf, 0, matchStart);
                    if (replacementLength > 0)
                    {
                        Array.Copy(replacementBytes, 0, newBuf, matchStart, replacementLength);
                    }
                    // The tail is copied from the old array at its logical length, placed right
                    // after the replacement.
                    Array.Copy(buffer, matchStart + searchLength, newBuf, matchStart + replacementLength, bufferLength - matchStart - searchLength);
                    bufferLength += byteDelta;
                    buffer = newBuf;
                }
                else
                {
                    if (byteDelta != 0)
                    {
                        // The tail is shifted before the replacement is written. When the
                        // replacement is longer, writing it first would overwrite the start of the
                        // tail. Array.Copy handles the overlapping ranges.
                        Array.Copy(buffer, matchStart + searchLength, buffer, matchStart + replacementLength, bufferLength - matchStart - searchLength);
                    }
                    if (replacementLength > 0)
                    {
                        Array.Copy(replacementBytes, 0, buffer, matchStart, replacementLength);
                    }
                    bufferLength += byteDelta;
                }
                if (!useBigEndian)
                {
                    // Both byte counts in the little-endian header grow or shrink by the same
                    // number of bytes as the string. They lie before the match, so their offsets
                    // are unchanged.
                    writeLittleEndian(readLittleEndian(buffer, countPosition - txtuMarker.Length) + byteDelta, buffer, countPosition - txtuMarker.Length);
                    writeBigEndian(readBigEndian(buffer, countPosition - 3 * txtuMarker.Length) + byteDelta, buffer, countPosition - 3 * txtuMarker.Length);
                }
                // With the loop's increment, scanning resumes near the end of the inserted text,
                // so a replacement that contains the search text is not matched again. An empty
                // replacement rescans the same index, which now holds the shifted tail.
                index += replacementLength - 1;
            }
            // This trims the doubling slack so the returned array is exactly the logical length.
            if (buffer.Length != bufferLength)
            {
                byte[] newBuffer = new byte[bufferLength];
                Array.Copy(buffer, 0, newBuffer, 0, bufferLength);
                buffer = newBuffer;
            }
            return buffer;
        }

        /// <summary>
        /// Reads four bytes with the most significant first; for example, 01 02 03 04 gives
        /// 0x01020304.
        /// </summary>
        public static int readBigEndian(byte[] b, int offset)
        {
            int val = 0;
            for (int i = 3; i >= 0; i--)
            {
                val = (val << 8) | (b[offset++] & 0xFF);
            }
            return val;
        }

        /// <summary>
        /// Reads from offset + 3 down to offset, so the least significant byte is first; 04 03 02
        /// 01 gives 0x01020304.
        /// </summary>
        public static int readLittleEndian(byte[] b, int offset)
        {
            int val = 0;
            for (int i = 3; i >= 0; i--)
            {
                val = (val << 8) | (b[offset + i] & 0xFF);
            }
            return val;
        }

        /// <summary>
        /// Fills from offset + 3 backward with successive low bytes, so the most significant byte
        /// lands at offset.
        /// </summary>
        public static void writeBigEndian(int n, byte[] b, int offset)
        {
            for (int i = 3; i >= 0; i--)
            {
                b[offset + i] = (byte)n;
                n = (int)((uint)n >> 8);
            }
        }

        /// <summary>
        /// Fills forward from offset with successive low bytes, the inverse of readLittleEndian.
        /// </summary>
        public static void writeLittleEndian(int n, byte[] b, int offset)
        {
            for (int i = 3; i >= 0; i--)
            {
                b[offset++] = (byte)n;
                n = (int)((uint)n >> 8);
            }
        }

        /// <summary>
        /// Does no bounds checking. Callers must ensure offset + cmp.Length fits the array, as
        /// process does with its loop bound and the 12-byte header check.
        /// </summary>
        public static bool matchByteSequence(byte[] buffer, int offset, byte[] cmp)
        {
            for (int j = 0; j < cmp.Length; j++)
            {
                if (buffer[offset + j] != cmp[j])
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Describes the command-line form that mainprocessing expects.
        /// </summary>
        public static void printUsage()
        {
            Console.WriteLine("TranslateAtn [--lenient-le] inputFile outputFile searchString replacementString [searchString2 replacementString2 [...]]");
            Console.WriteLine("If filenames or replacement strings contains spaces, put quotes around the entire parameter");
            Console.WriteLine("Ex: input.atn \"output file.atn\" \"single post\" \"pro h\"");
        }

        /// <summary>
        /// Accepts null and swallows errors from Dispose, so it can be called in a finally block
        /// and on a stream that was already closed.
        /// </summary>
        public static void closeIt(IDisposable c)
        {
            if (c != null)
            {
                try
                {
                    c.Dispose();
                }
                catch (Exception)
                {
                    // Ignore
                }
            }
        }

        /// <summary>
        /// Expects an optional flag, then the input and output paths, then one or more
        /// search/replacement pairs, which makes at least four arguments, or five with the flag.
        /// </summary>
        public void mainprocessing(string[] args)
        {
            if (args.Length < 4)
            {
                printUsage();
                return;
            }
            int argIndex = 0;
            string inputFile = args[argIndex++];
            bool lenientLittleEndian = false;
            // The flag is recognized only as the first argument, and the comparison ignores case.
            if (inputFile.Equals("--lenient-le", StringComparison.CurrentCultureIgnoreCase))
            {
                lenientLittleEndian = true;
                inputFile = args[argIndex++];
                if (args.Length < 5)
                {
                    printUsage();
                    return;
                }
                Console.WriteLine("Lenient little-endian strings enabled");
                atf.printout(resmgr.GetString("LITTLE_ENDIAN"));
            }
            string outputFile = args[argIndex++];
            // After the two paths, the number of remaining arguments must be even so every search
            // string has a replacement.
            if (((args.Length - argIndex) & 1) != 0)
            {
                Console.WriteLine("The last search string is not matched with a replacement string");
                atf.printout(resmgr.GetString("SEARCH_NOT_MATCHED"));
                return;
            }
            Stream input = null;
            Stream output = null;
            try
            {
                Console.WriteLine("Opening input file: " + inputFile);
                atf.printout(resmgr.GetString("OPENING_INPUT_FILE") + " " + inputFile);
                input = new FileStream(inputFile, FileMode.Open, FileAccess.Read);
                // The file is read in 4 KB chunks into memory because process needs the whole file
                // as one array.
                MemoryStream inputBytes = new MemoryStream();
                byte[] b = new byte[4096];
                int n;
                while ((n = input.Read(b, 0, b.Length)) > 0)
                {
                    inputBytes.Write(b, 0, n);
                }
                // Setting the variable to null after closing makes the finally block skip this
                // stream.
                closeIt(input);
                input = null;
                byte[] buffer = inputBytes.ToArray();
                Console.WriteLine("Read input file (" + buffer.Length + " bytes)");
                atf.printout(resmgr.GetString("READ_INPUT_FILE") + " (" + buffer.Length + " bytes)");
                // Pairs are applied in argument order, so later searches see the text produced by
                // earlier replacements.
                while (argIndex < args.Length)
                {
                    string searchString = args[argIndex++];
                    string replacementString = args[argIndex++];
                    Console.WriteLine("Beginning replacement of \"" + searchString + "\" with \"" + replacementString + "\"");
                    atf.printout(resmgr.GetString("BEGINNING_REPLACEMENT") + " \"" + searchString + "\" " + resmgr.GetString("REPLACEMENT_WITH") +" \"" + replacementString + "\"");
                    buffer = process(buffer, searchString, replacementString, lenientLittleEndian);
                }
                Console.WriteLine("Opening output file: " + outputFile);
                atf.printout(resmgr.GetString("OPENING_OUTPUT_FILE") + " " + outputFile);
                // The output is created or truncated only after every replacement succeeds, so an
                // error during processing leaves any existing output file untouched.
                output = new FileStream(outputFile, FileMode.Create, FileAccess.Write);
                Console.WriteLine("Writing output file (" + buffer.Length + " bytes)");
                atf.printout(resmgr.GetString("WRITING_OUTPUT_FILE") + " (" + buffer.Length + " bytes)");
                output.Write(buffer, 0, buffer.Length);
                output.Flush();
            }
            catch (Exception e)
            {
                // Errors are logged to the console and shown in the window, and no "Done" follows
                // a failure.
                Console.WriteLine(e.ToString());
                Console.Write(e.StackTrace);
                atf.printout(e.Message);
                return;
            }
            finally
            {
                // Both streams are closed on success, on failure, and on the early return from the
                // catch block.
                closeIt(input);
                closeIt(output);
            }
            Console.WriteLine("Done");
            atf.printout(resmgr.GetString("DONE"));
        }
    }
}

/*
 * Reads UTF-8 text from a stream on a thread-pool task, hands every character before the first
 * separator to a callback, and returns the text after the separator. The read loop and
 * AppendToBufferAndCallback share a buffer of pending text and a queue of block sizes. Each read
 * enqueues its character count before its characters are scanned, and the helper sends out one
 * chunk of that size whenever the buffer grows past it. Characters that might begin the separator
 * are held aside until they either complete it or stop matching. Whatever is left in the buffer
 * goes out in one final call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace AlbeLix.Helpers
{
    /// <summary>
    /// Helper for receiving the streamed response from the HTTP requests
    /// </summary>
    public static class StreamedResponseHelper
    {
        /// <summary>
        /// Asynchronously receives string data from the incoming stream and processes it for the <paramref name="streamHandler"/> in chunk data size
        /// and return the last data in end of the <paramref name="separator"/>
        /// </summary>
        /// <param name="stream">The data <see cref="System.IO.Stream"/> that will be used to StreamReader object</param>
        /// <param name="separator">The separator that is used to know when the data in the <see cref="Stream"/> has ended</param>
        /// <param name="streamHandler">To process the callback of the chunk data size received from the stream</param>
        /// <param name="cancellationToken">Stops reading further chunks from the <see cref="Stream"/> when cancellation is requested.</param>
        /// <example>
        /// This example below is to demonstrate how to invoke this helper.
        /// <code>
        ///     using CancellationTokenSource cts = new CancellationTokenSource();
        ///     Action&lt;string&gt; streamHandler = (data) =&gt; { Console.WriteLine(data); };
        ///     Stream stream = new MemoryStream(Encoding.UTF8.GetBytes("This is an example of ||| using the helpers."));
        ///     string lastData = await StreamedResponseHelper.ReceiveStreamAndSplit(stream, "|||", streamHandler, cts.Token);
        ///     Console.WriteLine(lastData);
        ///     
        ///     // it prints...
        ///     // This is an example of 
        ///     //  using the helpers.
        /// </code>
        /// </example>
        public static async Task<string> ReceiveStreamAndSplit(Stream stream, string separator, Action<string> streamHandler, CancellationToken cancellationToken = default)
        {
            // The whole read runs inside Task.Run, so streamHandler is called on thread-pool
            // threads and not on the caller's context; UI code must marshal its own updates.
            // Disposing the reader also closes the stream that was passed in.
            return await Task.Run(async () =>
            {
                // Stream reader is from the response object from incoming streaming API
                using StreamReader reader = new StreamReader(stream, Encoding.UTF8);

                // final chunk buffer
                StringBuilder chunkBufferSB = new StringBuilder();

                // detected buffer result while it's checking the separator
                StringBuilder detectedSeparatorSB = new StringBuilder();

                // to handle the "overflow" chunk buffer if the chunk buffer was exceeding the size while it's checking the separator
                Queue<int> chunkSizes = new Queue<int>();

                // chunk size that read from the stream reader
                char[] readBuffer = new char[1024];

                // to notify that the separator already found
                bool separatorDetected = false;

                string remaining = string.Empty;

                // Read the response in chunks
                while (await reader.ReadAsync(readBuffer, 0, readBuffer.Length) is int charCount and > 0 && cancellationToken.IsCancellationRequested is false)
                {
                    // to handle the "overflow" chunk buffer if the chunk buffer was exceeding the size while it's checking the separator
                    chunkSizes.Enqueue(charCount);

                    // Scanning is done one character at a time. detectedSeparatorSB keeps its
                    // contents between reads, so a separator split across two blocks is still
                    // found.
                    for (int i = 0; i < charCount; i++)
                    {
                        char currentChar = readBuffer[i];

                        // Starts or continues a candidate match: either characters are already
                        // held, or this one equals the separator's first character.
                        if (detectedSeparatorSB.Length > 0 || separator.StartsWith(currentChar.ToString()))
                        {
                            detectedSeparatorSB.Append(currentChar);
                            string potentialSeparator = detectedSeparatorSB.ToString();

                            if (separator.StartsWith(potentialSeparator))
                            {
                                if (separator.Equals(potentialSeparator, StringComparison.Ordinal))
                                {
                                    // Keeps what follows the separator in this block. Example:
                                    // block "abc|||def" with charCount 9 completes the match at i
                                    // = 5, so new string(readBuffer, 6, 3) gives "def".
                                    remaining = new string(readBuffer, i + 1, charCount - i - 1);
                                    separatorDetected = true;
                                    detectedSeparatorSB.Clear();
                                    break;
                                }
                            }
                            else
                            {
                                // The held characters turned out not to be the separator. The longest
                                // tail that still begins the separator stays held; the rest goes out
                                // as ordinary text in its original order.
                                int keep = potentialSeparator.Length - 1;
                                while (keep > 0 && !separator.StartsWith(potentialSeparator.Substring(potentialSeparator.Length - keep), StringComparison.Ordinal))
                                    keep--;
                                AppendToBufferAndCallback(potentialSeparator.Substring(0, potentialSeparator.Length - keep), chunkBufferSB, chunkSizes, streamHandler);
                                detectedSeparatorSB.Clear();
                                detectedSeparatorSB.Append(potentialSeparator, potentialSeparator.Length - keep, keep);
                            }
                        }
                        else
                        {
                            AppendToBufferAndCallback(currentChar.ToString(), chunkBufferSB, chunkSizes, streamHandler);
                        }
                    }

                    // Leaves the read loop so that no further ReadAsync takes text that belongs to
                    // the returned tail.
                    if (separatorDetected)
                        break;
                }

                // A partial match still held when the stream ends or cancellation stops the loop
                // is passed on as ordinary text. Example: a trailing "||" with separator "|||".
                if (detectedSeparatorSB.Length > 0)
                    AppendToBufferAndCallback(detectedSeparatorSB.ToString(), chunkBufferSB, chunkSizes, streamHandler);

                // Sends whatever has not yet reached a full block size, so the last callback can
                // be shorter than a block or up to one block long.
                if (chunkBufferSB.Length > 0)
                    streamHandler.Invoke(chunkBufferSB.ToString());

                if (separatorDetected)
                {
                    // Reads the rest of the stream after the separator; this read does not observe
                    // cancellationToken. Every later occurrence of the separator is then removed
                    // from the tail.
                    remaining += await reader.ReadToEndAsync();
                    return remaining.Replace(separator, string.Empty);
                }

                // Without a separator, all text went to streamHandler and the result is empty.
                return string.Empty;
            });
        }

        /// <summary>
        /// Adds text to the pending buffer and releases chunks, oldest first, sized by the queued
        /// block lengths. Example: two full reads queue [1024, 1024]; when the 1025th character is
        /// appended, the first 1024 characters are sent and the second size stays queued.
        /// </summary>
        private static void AppendToBufferAndCallback(string input, StringBuilder chunkBufferSB, Queue<int> chunkSizes, Action<string> streamHandler)
        {
            chunkBufferSB.Append(input);

            // Peek throws on an empty queue; the read loop enqueues before it scans, so an entry
            // is normally present here.
            if (chunkSizes.Count > 0)
            {
                // The comparison is strict, so a buffer holding exactly one block's worth waits
                // for the next character or for the final flush.
                while (chunkBufferSB.Length > chunkSizes.Peek())
                {
                    int chunkSize = chunkSizes.Dequeue();
                    string result = chunkBufferSB.ToString(0, chunkSize);
                    streamHandler.Invoke(result);
                    chunkBufferSB.Remove(0, chunkSize);
                }
            }
        }
    }
}

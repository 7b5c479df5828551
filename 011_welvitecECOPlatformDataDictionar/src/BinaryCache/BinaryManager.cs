/*
 * Reads, writes, deletes and time-stamps GZip-compressed JSON cache files, running each file
 * action through ManageBinary so that actions on the same path (compared case-insensitively) run
 * one after another in arrival order, while actions on different paths do not wait for each other.
 * Each call takes a ticket holding a new ID and an unsignaled wait handle, waits on the handles of
 * all earlier tickets for that path, runs its action, then removes its ticket and signals its
 * handle. All callers share one ticket list and one ID counter through the single object returned
 * by Instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Runtime.Serialization.Json;
using Newtonsoft.Json;
using welvitec.ECOPlatform.DataDictionary.StorageData;
using welvitec.ECOPlatform.Core.Communication.Contracts.DataDictionary;
using System.Threading;
using welvitec.Core.Diagnostics;
using welvitec.Core.Common;
using system = System.Reflection;
using CoreExtensions = welvitec.Core.Common.Extensions;
using welvitec.Core;
using Microsoft.SqlServer.Server;

namespace welvitec.ECOPlatform.DataDictionary.BinaryCache
{
    internal sealed class BinaryManager
    {
        /// <summary>
        /// A ticket in the queue for one file path; its WaitEvent is set once its holder has
        /// finished, which releases later tickets for the same path.
        /// </summary>
        class BinaryEvent : IDataDictionaryComparable<BinaryEvent>
        {
            internal BinaryEvent(long id, string filePath, EventWaitHandle waitEvent)
            {
                ID = id;
                FilePath = filePath;
                WaitEvent = waitEvent;
            }

            internal long ID
            {
                get;
                private set;
            }
            internal String FilePath
            {
                get;
                private set;
            }
            internal EventWaitHandle WaitEvent
            {
                get;
                private set;
            }

            public int CompareTo(object obj)
            {
                return CompareTo(obj as BinaryEvent);
            }

            /// <summary>
            /// Orders tickets by ID, and any ticket sorts after null; CompareTo(object) turns a
            /// non-ticket into null through "as", so such an argument also yields 1.
            /// </summary>
            public int CompareTo(BinaryEvent obj)
            {
                if(obj == null)
                {
                    return 1;
                }

                return ID.CompareTo(obj.ID);
            }
        }

        private static object _instanceLockObject = new object();
        private static BinaryManager _instance = null;

        private DataDictionaryBaseCollection<BinaryEvent> _manageBinaryEvents = new DataDictionaryBaseCollection<BinaryEvent>();
        /// <summary>
        /// Ticket ID counter; it is only incremented inside the ExecWrite call in ManageBinary, in
        /// the same call that adds the new ticket.
        /// </summary>
        private long _lastEventID;

        private BinaryManager()
        {
        }

        /// <summary>
        /// Runs doAction only after every earlier caller on the same path has finished. Example: A
        /// takes ticket 1 for a path and collects no handles, so it runs at once; B then takes
        /// ticket 2 and collects A's handle; C takes ticket 3 and collects both A's and B's, so C
        /// runs last. Exceptions from doAction reach the caller after the ticket is released.
        /// </summary>
        private void ManageBinary(String filePath, Action doAction)
        {
            var eventData = _manageBinaryEvents.ExecWrite(() =>
                {
                    // The key is one more than the last ticket ID, so no two callers share one;
                    // the handles gathered are those of every caller already queued or working on
                    // the same path, compared case-insensitively.
                    KeyValuePair<long, EventWaitHandle[]> result = new KeyValuePair<long, EventWaitHandle[]>(++_lastEventID, (from BinaryEvent item
                                                                                                     in (from BinaryEvent item
                                                                                                          in _manageBinaryEvents
                                                                                                          where String.Compare(item.FilePath, filePath, true) == 0
                                                                                                          select item)
                                                                                                 select item.WaitEvent).ToArray());
                    // The handle is manual-reset, so once set it stays signaled and releases every
                    // waiter, including one that reaches WaitAll only after Set was called.
                    _manageBinaryEvents.Add(new BinaryEvent(result.Key, filePath,
                                                         new EventWaitHandle(false, EventResetMode.ManualReset)));

                    return result;
                });

            //wait when no file processes occurs with same file
            if (eventData.Value.Length > 0)
            {
                // WaitAll rejects an empty array, which is why the first caller on a path skips
                // the wait entirely.
                WaitHandle.WaitAll(eventData.Value);
            }

            // The finally block releases this ticket even when doAction throws, so later callers
            // on this path are not left blocked by a failed action.
            try
            {
                //do action over file
                doAction();
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            finally
            {
                //remove event with file and report that event was removed
                BinaryEvent file = _manageBinaryEvents.ExecWrite(() =>
                    {
                        // Ticket IDs are unique, so the ID finds this caller's own entry.
                        BinaryEvent result = (from BinaryEvent item
                                             in _manageBinaryEvents
                                             where item.ID == eventData.Key
                                             select item).First();

                        // Removal comes before Set, so once the handle is signaled no new caller
                        // can still collect it.
                        _manageBinaryEvents.Remove(result);

                        return result;
                    });

                //report that waitting processes can continue
                file.WaitEvent.Set();
            }
        }

        /// <summary>
        /// Builds the cache file path from the normalized name, a version suffix and the configured
        /// extension; for version 3 a storage name N gives N_v3 plus the extension. Files written
        /// under another version get a different path and are not found.
        /// </summary>
        internal String CreatePathFromStorageName(String storageName)
        {
            String fileName = Utils.NormalizeFileName(storageName) + "_v" + DataDictionaryContainer.eData.BinaryCacheActualVersion.ToString();

            return Path.Combine(Runtime.DataDictionaryPath, fileName + DataDictionaryContainer.eData.BinaryCacheFileExtension);
        }

        /// <summary>
        /// Reads the last write time under the path's ticket. FileInfo does not throw for a missing
        /// file, so this returns its default early time rather than DateTime.MinValue; only an
        /// IOException is wrapped with the path.
        /// </summary>
        internal DateTime GetModifyTime(StorageItem item)
        {
            String filePath = CreatePathFromStorageName(item.Name);
            DateTime result = DateTime.MinValue;

            //try to retrieive datetime of last file modifying
            try
            {
                ManageBinary(filePath, () =>
                    {
                        FileInfo file = new FileInfo(filePath);

                        result = file.LastWriteTimeUtc;
                    });
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (IOException e)
            {
                throw new Exception("Can't retrieve last write time of [" + filePath + "] binary file", e);
            }

            return result;
        }

        /// <summary>
        /// Deserializes a GZip-compressed UTF-8 JSON file into T. The result is written into
        /// data.Value inside the action and read after ManageBinary returns; it is null when the
        /// file is missing or the JSON holds null.
        /// </summary>
        internal T Load<T>(String filePath)
            where T : class
        {
            NullableClass<T> data = new NullableClass<T>(null);

            //retrieive sources contacts data from file
            try
            {
                ManageBinary(filePath, () =>
                {
                    // The file is opened read-only with FileShare.Read; other processes may read
                    // it at the same time, but not write it.
                    FileInfo file = new FileInfo(filePath);

                    // Load storage collection from binary file...
                    using(FileStream fileStream = file.Open(FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        using (GZipStream gzipComressFileBody = new GZipStream(fileStream, CompressionMode.Decompress))
                        {
                            using (JsonReader jsonReader = new JsonTextReader(new StreamReader(gzipComressFileBody, Encoding.UTF8)))
                            {
                                // These converters apply only to reading; the collection types
                                // they name are rebuilt through them.
                                JsonSerializerSettings settings = new JsonSerializerSettings
                                {
                                    Converters = new JsonConverter[]
                                    {
                                        new JsonToStorageConverter<StorageColumnCollection, StorageColumn>(),
                                        new JsonToStorageConverter<StorageFieldCollection, StorageField>(),
                                        new JsonToStorageConverter<StorageSourceContactCollection, StorageSourceContact>(),
                                        new JsonToStorageConverter<StorageBlackberryServerServiceCollection, StorageBlackberryServerService>(),
                                        new JsonToStorageConverter<StorageStringCollection, String>()
                                    }
                                };

                                JsonSerializer serializer = JsonSerializer.Create(settings);

                                T sources = serializer.Deserialize<T>(jsonReader);

                                data.Value = sources;
                            }
                        }
                    }
                });
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (FileNotFoundException)
            {
                // Only a missing file is downgraded to a traced warning and a null result; a
                // missing directory is a DirectoryNotFoundException and is wrapped by the next
                // catch.
                data.Value = null;

                Tracer.TraceMessage(String.Concat("[", filePath, "] binary file was not found"), EntryType.Warning_Information);
            }
            catch (Exception e)
            {
                throw new Exception("Can't load data from [" + filePath + "] binary file", e);
            }

            return data.Value;
        }

        /// <summary>
        /// Writes whom as GZip-compressed UTF-8 JSON. No exception is caught here, so failures
        /// reach the caller unwrapped after the ticket is released.
        /// </summary>
        internal void Save<T>(String filePath, T whom)
        {
            //try to save storage collection to binary file...
            ManageBinary(filePath, () =>
            {
                // FileMode.Create truncates an existing file, and FileShare.None keeps other
                // handles out while it is written.
                FileInfo file = new FileInfo(filePath);

                // Save storage collection to binary file...
                using (FileStream fileStream = file.Open(FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    using (GZipStream gzipCompress = new GZipStream(fileStream, CompressionMode.Compress))
                    {
                        using (StreamWriter streamWriter = new StreamWriter(gzipCompress, Encoding.UTF8))
                        {
                            // A default serializer with no converters writes the data, so the
                            // converters in Load must accept this default output.
                            JsonSerializer serializer = new JsonSerializer();

                            serializer.Serialize(streamWriter, whom);

                            // Pushes buffered text into the GZip stream before the usings dispose
                            // it, innermost first, so the compressed stream is completed after all
                            // the text.
                            streamWriter.Flush();
                        }
                    }
                }
            });
        }

        /// <summary>
        /// FileInfo.Delete does not throw for a missing file, so deleting an absent cache file
        /// succeeds quietly.
        /// </summary>
        internal void Delete(String filePath)
        {
            //try to delete binary file
            try
            {
                ManageBinary(filePath, () =>
                {
                    FileInfo file = new FileInfo(filePath);

                    file.Delete();
                });
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (IOException e)
            {
                // Only IOException is wrapped with the path; other failures, such as access
                // denial, propagate unchanged.
                throw new Exception("Can't delete [" + filePath + "] binary file", e);
            }
        }

        /// <summary>
        /// Lazy creation with a check outside and inside the lock, so later reads skip locking and
        /// only one instance is ever stored.
        /// </summary>
        internal static BinaryManager Instance
        {
            get
            {
                if (_instance != null)
                {
                    return _instance;
                }

                lock (_instanceLockObject)
                {
                    if (_instance == null)
                    {
                        _instance = new BinaryManager();
                    }

                    return _instance;
                }
            }
        }
    }
}

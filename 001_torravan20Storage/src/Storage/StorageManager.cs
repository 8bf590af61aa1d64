/*
 * Runs file saves and loads on a background thread, hands their results back to the game's update
 * loop, and drives storage device selection through the Guide. Work moves as delegates through two
 * locked queues. A thread started in Initialize drains the worker queue whenever an AutoResetEvent
 * is signalled, and Update drains the main queue so that callbacks and Guide calls run on the game
 * thread. Saves go to a temporary file that is then moved over the target, and both requests
 * report back through a caller-supplied callback. Device selection re-queues itself until the
 * selector can open and, when forced, until a device is picked; Dispose stops and joins the worker
 * thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
using System.Threading;

namespace torravan.Storage
{
    /// <summary>
    /// Optimal file IO and automatic device selection
    /// </summary>
    public class StorageManager : Microsoft.Xna.Framework.GameComponent
    {

        #region Device Selection

        /// <summary>
        /// Holds the device from the last selection that returned one, or whatever was assigned
        /// through the property; it is null until then.
        /// </summary>
        StorageDevice my_generic_storage_device;
        /// <summary>
        /// Stops a second selector from opening while one is pending. It is set before
        /// BeginShowStorageDeviceSelector and cleared in the completion callback or when that call
        /// throws.
        /// </summary>
        bool my_is_selecting_storage_device;
        /// <summary>
        /// Copied from force_reselection when a selector opens, and read by OnStorageDeviceSelected
        /// to decide whether an empty pick is retried.
        /// </summary>
        bool my_force_reselection_of_storage_device;
        /// <summary>
        /// When true, SaveData and LoadData copy one byte at a time and sleep SlowIOByteAccessTime
        /// after each byte.
        /// </summary>
        public bool SimulateSlowIO = false;
        public StorageDevice StorageDevice
        {
            get
            {
                return my_generic_storage_device;
            }
            set
            {
                my_generic_storage_device = value;
            }
        }


        /// <summary>
        /// True once any device was selected or assigned, even if that device has since been
        /// disconnected.
        /// </summary>
        public bool HasStorageDevice
        {
            get
            {
                return !(my_generic_storage_device == null);
            }
        }


        public bool IsStorageDeviceConnected
        {
            get
            {

                if (my_generic_storage_device != null)
                {
                    return my_generic_storage_device.IsConnected;
                }
                return false;
            }
        }

        /// <summary>
        /// Enqued the storage device to be selected. Will present to user and/or select a device if the player needs it.
        /// This function assumes that the same player that last selected a storage device for this manager will be inputed here
        /// </summary>
        public void ReselectStorageDevice()
        {
            ReselectStorageDevice((PlayerIndex?)null); //We must convert to Nullable<PlayerIndex>
        }
        /// <summary>
        /// Enqued the storage device to be selected. Will present to user and/or select a device if the player needs it.
        /// </summary>
        /// <param name="for_player">the index of the player that we might need to select storage for if they try and write something</param>
        public void ReselectStorageDevice(PlayerIndex? for_player)
        {
            ReselectStorageDevice(false, for_player);
        }
        /// <summary>
        /// The attempt itself is queued on the main queue, so it runs during a later Update on the
        /// game thread. If a selector is already pending, the item does nothing. If the Guide is
        /// visible or opening the selector throws, the item queues another attempt with the same
        /// arguments, which gives one try per Update until the selector opens.
        /// </summary>
        public void ReselectStorageDevice(bool force_reselection, PlayerIndex? for_player)
        {
            //G7-2 Compliance - Code must not try to select a storage device if the live guide is visible
            EnqueueWork(() =>
            {
                if (my_is_selecting_storage_device == false)
                {
                    bool will_attempt_deque_again = true;
                    Action some_work = null;
                    if (!Guide.IsVisible) //Doesn't satisfy G7-2
                    {
                        // Set before opening the selector so that other queued attempts skip. The
                        // catch below resets it so the retry can open the selector again.
                        my_is_selecting_storage_device = true;
                        my_force_reselection_of_storage_device = force_reselection;
                        try
                        {

                            // With a player index, the selector is shown for that player, and the
                            // index is also passed as async state so the callback can retry for
                            // the same player.
                            if (for_player != null)
                            {
                                Guide.BeginShowStorageDeviceSelector(for_player.Value, OnStorageDeviceSelected, for_player);
                            }
                            else
                            {
                                //GUIDE: Only use for strict device selection pre trial of intial game. bad mojo
                                Guide.BeginShowStorageDeviceSelector(OnStorageDeviceSelected, for_player);
                            }
                            // Reached only when the Begin call did not throw. Otherwise the flag
                            // stays true and a retry is scheduled below.
                            will_attempt_deque_again = false;
                        }
                        catch (Exception e)
                        {
                            System.Diagnostics.Trace.WriteLine("BeginShowStor... Exception: " + e.Message);
                            my_is_selecting_storage_device = false;
                        }
                    }
                    if (will_attempt_deque_again)
                    {
                        some_work = () =>
                                   {
                                       //Attempt deque later
                                       ReselectStorageDevice(force_reselection, for_player);
                                   };
                        EnqueueWork(some_work, WorkQueue.Main);
                    }
                }
            }, WorkQueue.Main);
        }

        /// <summary>
        /// Player to retry for after a forced selection returned no device; it is taken from the
        /// async state of the completed call.
        /// </summary>
        PlayerIndex? my_owning_player = null;
        /// <summary>
        /// Completion callback for the selector. A forced selection that returned null clears the
        /// busy flag and queues another forced selector for the same player. In every other case a
        /// non-null pick replaces the current device, a null pick keeps the old one, and a change
        /// notification is queued for the main thread.
        /// </summary>
        void OnStorageDeviceSelected(IAsyncResult result)
        {
            StorageDevice selected_device = Guide.EndShowStorageDeviceSelector(result);
            bool cannot_accept_player_selection =
                (my_force_reselection_of_storage_device == true
                && selected_device == null);
            if (cannot_accept_player_selection)
            {
                my_is_selecting_storage_device = false;
                object state = result.AsyncState;
                // A null state, meaning no player was given, fails the type test, so the owning
                // player becomes null. A boxed PlayerIndex passes the test and is kept.
                if (!(state is PlayerIndex?))
                {
                    my_owning_player = null;
                }
                else
                {
                    my_owning_player = state as PlayerIndex?;
                }
                Action some_work = () =>
                {
                    //Retry last player
                    ReselectStorageDevice(true, my_owning_player);
                };
                EnqueueWork(some_work, WorkQueue.Main);
            }
            else
            {
                if (selected_device != null)
                {
                    my_generic_storage_device = selected_device;
                }
                //Completely swapped the storage device
                Action notify_device_change = () =>
                {
                    // Raised even when the pick was null and the device is unchanged. The Set that
                    // follows wakes the worker thread for another pass over its queue, and it
                    // happens only when a handler is attached.
                    if (OnStorageDeviceChanged != null)
                    {
                        OnStorageDeviceChanged(my_generic_storage_device);

                        my_work_available.Set(); //auto resets.
                    }
                };
                EnqueueWork(notify_device_change, WorkQueue.Main);
                // Cleared right after the notification is queued, so a new selection can start
                // before that notification has run.
                my_is_selecting_storage_device = false;
            }
        }

        public event Action<StorageDevice> OnStorageDeviceChanged;

        #endregion

        #region File IO
        #region Constants

        /// <summary>
        /// Delay in milliseconds per byte for simulated slow IO; for example, a 1024-byte file
        /// takes about 1024 × 10 ms ≈ 10 s.
        /// </summary>
        public int SlowIOByteAccessTime = 10;
        /// <summary>
        /// Defaults to the full type name of the game object (set in the constructor), and is
        /// exposed through SaveContainerName.
        /// </summary>
        string my_container_name = "";

        #endregion

        #region Sync Queue

        /// <summary>
        /// Items run on the worker thread; each access goes through EnqueueWork/DequeueWork, which
        /// lock the queue.
        /// </summary>
        Queue<Action> my_worker_thread_queue = new Queue<Action>();
        /// <summary>
        /// Items run from Update on the game thread: selection attempts and load/save completion
        /// callbacks.
        /// </summary>
        Queue<Action> my_main_thread_queue = new Queue<Action>();
        /// <summary>
        /// Auto-reset, so each Set wakes the worker for a single pass. HaltWorkerThread closes it
        /// and sets it to null.
        /// </summary>
        AutoResetEvent my_work_available = new AutoResetEvent(false);
        /// <summary>
        /// Like XNA Game, pass a Game instance as the only argument
        /// </summary>
        /// <param name="g"></param>
        protected StorageManager(Game g)
            : base(g)
        {
            //Default container name to name of class in which we create a GameComponent.
            my_container_name = g.GetType().ToString();
        }

        public String SaveContainerName
        {
            get
            {
                return my_container_name;
            }
            set
            {
                my_container_name = value;
            }
        }

        /// <summary>
        /// Writes bytes 0 to Length of data to destination plus ".tmp", then deletes the target and
        /// moves the temporary file onto it. A write that throws therefore leaves the previous file
        /// untouched. It returns true only after the move; any exception is traced and gives false.
        /// </summary>
        bool SaveData(MemoryStream data, String destination)
        {
            //GUIDE: For save games - do not save to any storage medium other than the hard disk.
            try
            {
                //GUIDE: Save games should be saved in the My Documents folder on the storage device 
                //determined by the storage device selector.

                const string APPLICATION_SUB_FOLDER = "/Solar Struggle/";
                //This folder is for windows (yeah yeah i know windows is a player device) on the xbox you see only the first part
                //expected: C:\Users\<USER NAME>\AppData\Roaming
                string my_doc_path =
                    Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                my_doc_path += APPLICATION_SUB_FOLDER;

                // Creates the folder if it is missing and does nothing if it already exists.
                Directory.CreateDirectory(my_doc_path);

                String path = Path.Combine(my_doc_path, destination);
                String renamed_path = Path.Combine(my_doc_path, destination + ".tmp");


                // Removes a leftover temporary file, because File.OpenWrite does not truncate an
                // existing file and would leave stale trailing bytes after a shorter write.
                if (File.Exists(renamed_path))
                    File.Delete(renamed_path);
                using (FileStream output = File.OpenWrite(renamed_path))
                {
                    // GetBuffer exposes the stream's whole backing array, which can be longer than
                    // the data, so only the first Length bytes are written.
                    byte[] memory_buffer = data.GetBuffer();
                    int buffer_size = (int)data.Length;

                    if (SimulateSlowIO)
                    {
                        for (int i = 0; i < buffer_size; i++)
                        {
                            output.WriteByte(memory_buffer[i]);
                            Thread.Sleep(SlowIOByteAccessTime);
                        }
                    }
                    else
                    {
                        output.Write(data.GetBuffer(), (int)0, (int)buffer_size);
                    }
                    output.Close();
                }
                // A failed delete is ignored. File.Move then throws because the target still
                // exists, the outer catch handles it, and the method returns false.
                if (File.Exists(renamed_path))
                {
                    //Need to delete the file before we write it
                    if (File.Exists(path))
                    {
                        try
                        {
                            File.Delete(path);
                        }
                        catch (Exception ie)
                        {
                        }
                    }
                    File.Move(renamed_path, path);
                    return true;
                }
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine("Save Request Exception: " + e.Message);
            }
            return false;
        }

        /// <summary>
        /// Reported to load callbacks. Success is set only after the file's bytes were read into
        /// the stream.
        /// </summary>
        public enum LoadFailedReason
        {
            FileDoesNotExist,
            DeviceRemoved,
            Unknown,
            Success
        }
        /// <summary>
        /// Reads the whole file into a MemoryStream sized to the file. On a missing file, a storage
        /// disconnect or any other exception it returns null, with the matching reason in
        /// fail_reason. Unlike SaveData, it builds the path by plain string concatenation onto the
        /// subfolder.
        /// </summary>
        MemoryStream LoadData(String destination, out LoadFailedReason fail_reason)
        {
            fail_reason = LoadFailedReason.Unknown;
            try
            {
                const string APPLICATION_SUB_FOLDER = "/Solar Struggle/";
                string my_doc_path =
                    Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                my_doc_path += APPLICATION_SUB_FOLDER;
                String path = my_doc_path + destination;

                if (File.Exists(path))
                {

                    using (FileStream input = File.OpenRead(path))
                    {
                        // Seeking to the end gives the length; for a 2048-byte file Position
                        // becomes 2048, and the next line seeks back to the start.
                        input.Seek(0, SeekOrigin.End);
                        int file_length = (int)input.Position;
                        input.Seek(0, SeekOrigin.Begin);
                        MemoryStream data = new MemoryStream((int)file_length);
                        // SetLength makes the stream's length equal to the file length so the
                        // reads below can fill GetBuffer directly. Position stays 0, so the caller
                        // reads from the start.
                        data.SetLength((long)file_length);
                        if (SimulateSlowIO)
                        {
                            byte[] memory_buffer = data.GetBuffer();
                            for (int i = 0; i < file_length; i++)
                            {
                                memory_buffer[i] = (byte)input.ReadByte();
                                Thread.Sleep(SlowIOByteAccessTime);
                            }
                        }
                        else
                        {
                            input.Read(data.GetBuffer(), (int)0, (int)file_length);
                        }
                        input.Close();
                        fail_reason = LoadFailedReason.Success;
                        return data;
                    }
                }
                else
                {
                    fail_reason = LoadFailedReason.FileDoesNotExist;
                }
            }
            catch (Microsoft.Xna.Framework.Storage.StorageDeviceNotConnectedException)
            {
                fail_reason = LoadFailedReason.DeviceRemoved;
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine("Load Request Exception: " + e.Message);
                fail_reason = LoadFailedReason.Unknown;
            }
            return null;
        }


        /// <summary>
        /// The constructor is protected, so this is the way to create the manager. Adding it to
        /// Components lets the game call its Initialize, which starts the worker thread, and its
        /// Update, which runs the main queue.
        /// </summary>
        public static StorageManager Attach(Game attach_to)
        {
            StorageManager loader = new StorageManager(attach_to);
            attach_to.Components.Add(loader);
            return loader;
        }
        /// <summary>
        /// Drains the main queue. The count is checked after each dequeue, and if the queue was
        /// empty before the item ran, the loop stops. Items that the item itself queues, such as
        /// retries, therefore wait for the next Update. An exception in an item is traced and
        /// draining continues.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            while (true)
            {
                try
                {
                    Action work_item = DequeueWork(WorkQueue.Main);
                    if (work_item == null)
                        break;
                    //No need to try and dequeue more because this was the last guy of the queue
                    bool was_the_last_work_item = (my_main_thread_queue.Count == 0);
                    work_item();
                    if (was_the_last_work_item)
                        break;

                }
                catch (Exception iee)
                {
                    System.Diagnostics.Trace.WriteLine("StorageManager Main Exception: " + iee.Message);
                }
            }
            base.Update(gameTime);
        }
        /// <summary>
        /// Written by the worker thread around a save and polled each frame by
        /// StorageVisualization.
        /// </summary>
        bool my_is_saving = false;
        public bool IsSaving
        {
            get
            {
                return my_is_saving;
            }
            protected set
            {
                my_is_saving = value;
            }
        }
        bool my_is_loading = false;
        public bool IsLoading
        {
            get
            {
                return my_is_loading;
            }
            protected set
            {
                my_is_loading = value;
            }
        }

        /// <summary>
        /// Queues a load on the worker thread. The load's result (null on failure), its reason and
        /// the caller's state are then passed to finish_call, which is queued on the main queue and
        /// runs in a later Update.
        /// </summary>
        public void AsyncLoadRequest(String load_where, object state, Action<MemoryStream, LoadFailedReason, object> finish_call)
        {
            EnqueueWork(() =>
           {
               MemoryStream data = null;
               this.IsLoading = true;
               LoadFailedReason fail_reason =  LoadFailedReason.Success;
               try
               {
                   data = LoadData(load_where, out fail_reason);
               }
               catch (Exception e)
               {
               }
               this.IsLoading = false;

               EnqueueWork( () =>
                   {
                       //Try to run the callback in the main thread
                       finish_call(data, fail_reason, state);
                   }, WorkQueue.Main);
           }, WorkQueue.Worker);
        }

        /// <summary>
        /// Same flow as AsyncLoadRequest. save_what is read later on the worker thread, not during
        /// this call, so its contents at that moment are what gets written.
        /// </summary>
        public void AsyncSaveRequest(MemoryStream save_what, String save_where, object state, Action<bool, object> finish_call)
        {
            EnqueueWork(() =>
            {
                bool success = false;
                this.IsSaving = true;
                try
                {
                    success = SaveData(save_what, save_where);
                }
                catch (Exception e)
                {
                }
                this.IsSaving = false;

                EnqueueWork( () =>
                {
                    //Try to run the callback in the main thread
                    finish_call(success, state);
                }, WorkQueue.Main);
            }, WorkQueue.Worker);
        }

        /// <summary>
        /// Starts the worker thread; a second call throws InvalidOperationException from
        /// StartWorkerThread.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            StartWorkerThread();
        }


        enum WorkQueue
        {
            Main,
            Worker
        }
        Queue<Action> SelectQueue(WorkQueue which_queue)
        {
            return (which_queue == WorkQueue.Main) ? my_main_thread_queue : my_worker_thread_queue;
        }
        /// <summary>
        /// Only worker-queue items signal the event; main-queue items wait until Update polls.
        /// </summary>
        void EnqueueWork(Action work_item, WorkQueue which_queue)
        {
            Queue<Action> who = SelectQueue(which_queue);
            lock (who)
            {
                who.Enqueue(work_item);
            }
            if (which_queue == WorkQueue.Worker)
            {
                my_work_available.Set();
            }
        }
        /// <summary>
        /// Returns null when the queue is empty, which ends the draining loops.
        /// </summary>
        Action DequeueWork(WorkQueue which_queue)
        {
            Queue<Action> who = SelectQueue(which_queue);
            Action dequed_item = null;
            lock (who)
            {
                if (who.Count > 0)
                {
                    //NOTE:  I dont wrap this in a try because Enqueue/Deque is safe in a SINGLE-threaded environment.
                    dequed_item = who.Dequeue();
                }
            }
            return dequed_item;
        }
        #endregion
        #region Dispose
        bool my_is_disposed = false;
        /// <summary>
        /// The flag makes repeated Dispose calls halt the thread only once.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!my_is_disposed)
            {
                my_is_disposed = true;

                HaltWorkerThread();
            }
            base.Dispose(disposing);
        }
        #endregion
        #region Worker Thread
        Thread my_worker_thread;
        bool my_stop_worker_thread = false;

        void StartWorkerThread()
        {
            if (my_worker_thread != null)
                throw new InvalidOperationException("StorageManager: Cannot start the worker thread twice");
            my_worker_thread = new Thread(WorkerThread);
            my_worker_thread.Start();
        }
        /// <summary>
        /// Sets the stop flag and then signals the event so a waiting worker wakes up. The worker
        /// finishes that pass, sees the flag and exits. Join waits for it before the event is
        /// closed.
        /// </summary>
        void HaltWorkerThread()
        {
            my_stop_worker_thread = true;
            my_work_available.Set();

            if (my_worker_thread != null)
            {
                my_worker_thread.Join();
                my_work_available.Close();
            }
            my_worker_thread = null;
            my_work_available = null;

        }

        /// <summary>
        /// Each wake drains the worker queue, including items added while draining. An exception
        /// ends the current pass, and the remaining items run after the next signal. The stop flag
        /// is checked only between passes.
        /// </summary>
        void WorkerThread()
        {
            while (!my_stop_worker_thread)
            {
                my_work_available.WaitOne();
                try
                {
                    if (my_worker_thread_queue.Count > 0)
                    {
                        while (true)
                        {
                           
                            Action work_item = DequeueWork(WorkQueue.Worker);
                            if (work_item == null)
                                break;

                            work_item();

                        }
                    }
                }
                catch (Exception wtee)
                {
                    System.Diagnostics.Trace.WriteLine("Worker Thread Exception: " + wtee.Message);
                }
            }
        }

        #endregion
        #endregion
    }
}

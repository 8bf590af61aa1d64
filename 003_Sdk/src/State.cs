using System;
using System.Runtime.InteropServices;

namespace ZalnoVia {
	/// <summary>
	/// Represents the name of a storage slot and its index in the storage
	/// system of ZalnoVia. Used when reading and writing slots in the
	/// shared storage system.
	/// </summary>
	public class SlotIndex {
		/// <summary>
		/// Both fields are private and written only by the constructors. No member here changes
		/// them, so a SlotIndex keeps its name and index for its whole lifetime and can be shared
		/// between readers.
		/// </summary>
		private string my_name;
		private uint my_index;
		
		/// <summary>
		/// Constructs a new SlotIndex object with a specified
		/// name and a module an undetermined index.
		/// </summary>
		public SlotIndex(string name) {
			// The name is stored as passed, with no null or empty check, so Name returns null if
			// null was given.
			my_name = name;
			// Zero marks an index that is not yet known. A slot built with the two-argument
			// constructor and index 0 reads back the same, so Index alone cannot tell the two
			// apart.
			my_index = 0;
		}

		/// <summary>
		/// Constructs a new SlotIndex object with a specified
		/// name and a module a specified  index.
		/// </summary>
		public SlotIndex(string name, uint index) {
            // Any uint is stored as given, including 0, which Index then reports the same way as
            // an undetermined index.
            my_name = name;
            my_index = index;
		}
		
		/// <summary>
		/// Returns the name of the storage slot.
		/// </summary>
		public string Name {
			get {
				// Strings are immutable, so handing out the stored reference does not let a caller
				// alter this slot's name.
				string result = my_name;
				return result;
			}
		}

		/// <summary>
		/// Returns the index of the storage slot. A slot which
		/// has no index yet returns 0 instead.
		/// </summary>
		public uint Index {
			get {
                // The uint is returned by value, so callers get a copy and cannot change the
                // stored index.
                uint result = my_index;
                return result;
			}
		}
    }

	/// <summary>
	/// Represents the name of a storage view and its index in the storage
	/// system of ZalnoVia. Used when reading and writing views in the
	/// shared storage system.
	/// </summary>
	public class ViewIndex {
		/// <summary>
		/// Both fields are private and written only by the constructors, so a ViewIndex never
		/// changes after construction.
		/// </summary>
		private string my_name;
		private uint my_index;
		
		/// <summary>
		/// Constructs a new ViewIndex object with a specified
		/// name and a module an undetermined index.
		/// </summary>
		public ViewIndex(string name) {
			// The name is kept as passed; a null name comes back unchanged from Name.
			my_name = name;
			// Zero marks an undetermined view index, as it does for SlotIndex. Index 0 passed to
			// the other constructor reads back identically.
			my_index = 0;
		}

		/// <summary>
		/// Constructs a new ViewIndex object with a specified
		/// name and a module a specified  index.
		/// </summary>
		public ViewIndex(string name, uint index) {
            // The index is stored without a range check; 0 here cannot be told apart from the
            // one-argument constructor's result.
            my_name = name;
            my_index = index;
		}
		
		/// <summary>
		/// Returns the name of the storage view.
		/// </summary>
		public string Name {
			get {
				// Returning the stored string reference is enough because strings are immutable;
				// callers cannot change the view's name through it.
				string result = my_name;
				return result;
			}
		}

		/// <summary>
		/// Returns the index of the storage view. A view which
		/// has no index yet returns 0 instead.
		/// </summary>
		public uint Index {
			get {
                // Returned by value, like SlotIndex.Index; 0 here may mean "no index yet".
                uint result = my_index;
                return result;
			}
		}
    }

	/// <summary>
	/// Enumeration of all state error error codes in ZalnoVia.
	/// </summary>
	public enum ErrorCode {
		/// <summary>
		/// No error
		/// </summary>
		None = 0,

		/// <summary>
		/// A slot could not be retrieved.
		/// </summary>
		InvalidSlot = 1,
		
		/// <summary>
		/// Reserved for future use.
		/// </summary>
		Reserved = 2,

		/// <summary>
		/// A storage view could not be retrieved.
		/// </summary>
		InvalidView = 3,

		/// <summary>
		/// An achievement could not be retrieved.
		/// </summary>
		InvalidAchievement = 4,

		/// <summary>
		/// The server failed to respond to a request.
		/// </summary>
		ServerFailure = 5,
	}

	/// <summary>
	/// Enumeration of the log levels.
	/// </summary>
	public enum LogLevel {
		/// <summary>
		/// Errors only.
		/// </summary>
		Error = 0,

		/// <summary>
		/// Warnings and errors.
		/// </summary>
		Warning = 1,

		/// <summary>
		/// Informational messages, warnings and errors.
		/// </summary>
		Info = 2,

		/// <summary>
		/// All messages including details.
		/// </summary>
		Detail = 3,
	}

	/// <summary>
	/// Enumeration of all message types sent to the client.
	/// </summary>
	public enum MessageType {
		/// <summary>
		/// No message type was reported.
		/// </summary>
		None = 0,

		/// <summary>
		/// The client received a message telling the game has
		/// shut down.
		/// </summary>
		ShutDown = 1,

		/// <summary>
		/// The client received a message telling the game is entering
		/// maintenance mode.
		/// </summary>
		Maintenance = 2,

		/// <summary>
		/// The client received a message telling of an earned
		/// achievement.
		/// </summary>
		Achievement = 3,
	}

	/// <summary>
	/// Enumerates the states for the billing sytem of the system.
	/// </summary>
	public enum BillingStatus {
		/// <summary>
		/// Client is playing in trial version mode.
		/// </summary>
		Demo    = 0,

		/// <summary>
		/// Client is waiting for the server to acknowledge the payment has
		/// cleared the bank.
		/// </summary>
		Unpaid  = 1,
		
		/// <summary>
		/// Client is waiting for the server to settle the payment with the
		/// bank.
		/// </summary>
		Pending  = 2,
		
		/// <summary>
		/// Client is playing as a valid full version paying customer.
		/// </summary>
		Paid    = 3,

		/// <summary>
		/// Client is playing as a valid full version paying customer, but
		/// the subscription is soon expiring.
		/// </summary>
		Expiring    = 4,
    }

	/// <summary>
	/// Enumerates the lock status.  A service can be locked if the ZalnoVia
	/// server wants to put a hold onto some function, for eksample because
	/// payment settlements are not yet done.
	/// </summary>
	public enum LockStatus {
		/// <summary>
		/// Client is not locked.
		/// </summary>
		Unlocked    = 0,
		
		/// <summary>
		/// Client is locked.
		/// </summary>
		Locked      = 1,
    }

	/// <summary>
	/// Class that represents a set of flags representing incoming events
	/// in the state engine.  Each property represents a type of event
	/// received by the state engine.
	/// </summary>
	[FlagsAttribute]
	public enum StateModified {
		/// <summary>
		/// No sate modified event were received.
		/// </summary>
		NoState		= 0,

		/// <summary>
		/// The Buddy event was received.
		/// </summary>
		Buddy		= 1,

		/// <summary>
		/// The Client event was received.
		/// </summary>
		Client		= 2,

		/// <summary>
		/// The Online event was received.
		/// </summary>
		Online		= 4,

		/// <summary>
		/// The Avatar event was received.
		/// </summary>
		Avatar		= 8,

		/// <summary>
		/// The Billing event was received.
		/// </summary>
		Billing		= 32,

		/// <summary>
		/// The Message event was received.
		/// </summary>
		Message		= 16,

		/// <summary>
		/// The Play Time event was received.
		/// </summary>
		PlayTime		= 64,

		/// <summary>
		/// The Storage View event was received.
		/// </summary>
		StorageView		= 256,

		/// <summary>
		/// The Storage Slot event was received.
		/// </summary>
		StorageSlot		= 128,

		/// <summary>
		/// The Achievement event was received.
		/// </summary>
		Achievement		= 512,

		/// <summary>
		/// The System Error event was received.
		/// </summary>
		SystemError		= 1024,

		/// <summary>
		/// All events implemented by the state engine.
		/// </summary>
  		AllImplemented	= 2036,

		/// <summary>
		/// All events.
		/// </summary>
  		AllStates		= 2047
    }

	/// <summary>
	/// Interface for delegates to receive state engine change notification.
	/// </summary>
	public interface StateSyncListener {
		/// <summary>
		/// Called when a system error event message was received from
		/// the server.
		/// </summary>
		void OnError (ErrorCode errorCode, string errorText);

		/// <summary>
		/// Called when a system message event message was received from
		/// the server.
		/// </summary>
        void OnMessage (MessageType type,
            string message, string icon);

		/// <summary>
		/// Called when a system billing event message was received from
		/// the server.
		/// </summary>
        void OnBilling(BillingStatus billingStatus,
            LockStatus lockStatus,
        	int timeLeftUntilExpiration);

		/// <summary>
		/// Called when a system client event message was received from
		/// the server, that the client either have connected or
		/// disconnected from the server.
		/// </summary>
		void OnOnline([MarshalAs(UnmanagedType.U1)] bool isConnected);

		/// <summary>
		/// Called when a system achievement event message was received from
		/// the server.
		/// </summary>
		void OnAchievement (string achievement, DateTime? unlocked, [MarshalAs(UnmanagedType.U1)] bool display);

		/// <summary>
		/// called when a system storage slot event message was received from
		/// the server.
		/// </summary>
		void OnStorageSlot (SlotIndex slot, string data);
		
		/// <summary>
		/// called when a system storage view event message was received from
		/// the server.
		/// </summary>
		void OnStorageView(ViewIndex view, string data);
	}

	/// <summary>
	/// Enumerates the status response reponses from the ZalnoVia server.
	/// </summary>
	public enum Status {

		/// <summary>
		/// An unknown failure has occured.
		/// </summary>
		Unknown      = 0,

		/// <summary>
		/// The connection was a success.
		/// </summary>
        Success		= 1,

		/// <summary>
		/// An active connection is already in progress.
		/// </summary>
        AlreadyConnected    = 2,

		/// <summary>
		/// The version number used to connecti was not supported.
		/// </summary>
        UnsupportedVersion  = 3,

		/// <summary>
		/// Unable to verify game credentials.
		/// </summary>
        VerificationFailed  = 4,

		/// <summary>
		/// The game is locked for some reason.
		/// </summary>
        ClientLocked = 5,

		/// <summary>
		/// The game is not running.
		/// </summary>
        ClientNotRunning = 6,
		
		/// <summary>
		/// No response from the game.
		/// </summary>
        ClientTimedOut       = 7,

		/// <summary>
		/// A failure occured trying to start the game.
		/// </summary>
        ApplicationFailed     = 8,

		/// <summary>
		/// The game executable was not found.
		/// </summary>
        ApplicationUnknown = 9,

		/// <summary>
		/// Starting of the game was demed.
		/// </summary>
        ApplicationAborted   = 10,

		/// <summary>
		/// A required file was not found to connect.
		/// </summary>
        FileNotFound       = 11,

		/// <summary>
		/// A required directory was not found to connect.
		/// </summary>
        DirectoryNotFound      = 12,

		/// <summary>
		/// The ZalnoVia service is not running if it is installed.
		/// </summary>
		ClientOffline      = 13
	}

	/// <summary>
	/// Enumerates the tick types sent by Heartbeat.
	/// </summary>
	public enum TickType {
		/// <summary>
		/// Tick type is for not having focus.
		/// </summary>
		Paused	= 0x0002,
		
		/// <summary>
		/// Tick type is for having focus.
		/// </summary>
		Playing	= 0x0004,

		/// <summary>
		/// Tick type is for GUI communication.
		/// </summary>
		GUI		= 0x0001,

		/// <summary>
		/// Tick type is for global background communication.
		/// </summary>
		Global	= 0x0001 | 0x0002 | 0x0004
	}
}

using System;

namespace ZalnoVia {

	/// <summary>
	/// Thrown when the connection has been closed.
	/// </summary>
	public class ConnectionClosedException: Exception {
		/// <summary>
		/// Constructs a new ConnectionClosedException.
		/// </summary>
		public ConnectionClosedException() {
		}
	}

	/// <summary>
	/// Thrown when an initialization is attempted twice.
	/// </summary>
	public class DoubleInitializationException: Exception {
		/// <summary>
		/// Constructs a new DoubleInitializationException.
		/// </summary>
		public DoubleInitializationException() {
		}
	}
}

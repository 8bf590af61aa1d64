using System;
using System.IO;
using System.Runtime.InteropServices;
using JadeSDK;

namespace ZalnoVia {
	/// <summary>
	/// Base class for all Stream type File objects.  A Stream type file
	/// supports only sequential read and write-access.
	///
	/// Do not instantiate this object.
	/// </summary>
	public partial class StreamFile: Stream {
		unsafe protected JadeSDK.StreamFile *my_file;
		protected string my_name;

		/// <summary>
		/// All open StreamFile objects must eventually be closed.
		/// </summary>
        ~StreamFile() {
			this.Dispose(false);
		}
		
		/// <summary>
		/// Internal use only.
		/// </summary>
        internal StreamFile() {
        }

		/// <summary>
		/// Internal use only.
		/// </summary>
        unsafe internal StreamFile(JadeSDK.StreamFile *file) {
			bool completed = false;
			try {
				// Set private members
				my_file = file;

				// Done
				completed = true;
			}
			finally {
				if (!completed) {
					Dispose(true);
				}
			}
        }

		/// <summary>
		/// Internal use only.
		/// </summary>
        internal void SetFileName(string fileName) {
			my_name = fileName;
        }

		/// <summary>
		/// Returns wether or not a StreamFile object supports
		/// read access.
		/// </summary>
		public override bool CanRead {
			get {
				bool result = true;
				return result;
			}	
		}

		/// <summary>
		/// Returns wether or not a StreamFile object supports seek based
		/// access.
		///
		/// Seek support is to be implemented in subclasses StreamFile.
		/// </summary>
		public override bool CanSeek {
			get {
				bool result = false;
				return result;
			}	
		}

		/// <summary>
		/// Returns wether or not a StreamFile object supports write access.
		///
		/// Always returns false, since StreamFiles do not support write-
		/// access.
		/// </summary>
		public override bool CanWrite {
			get {
				bool result = false;
				return result;
			}	
		}

		/// <summary>
		/// StreamFiles do not support buffered writing, so there is
		/// nothing to flush when called.
		/// </summary>
		public override void Flush () {
		}

		/// <summary>
		/// Sets the position of the StreamFile by seeking from its
		/// beginning.
		/// </summary>
		unsafe public override long Position {
			get {
				if (my_file == null) {
					throw new ObjectDisposedException("File");
				}
				return JadeSDK.StreamFile.Tell(my_file);
			}
			set {
				if (my_file == null) {
					throw new ObjectDisposedException("File");
				}

				this.Seek(value, SeekOrigin.Begin);
			}
		}

		/// <summary>
		/// StreamFiles do not support seeking across the read data.
		/// Calling this method throws a NotSupportedException.
		/// </summary>
		public override long Seek (long offset, SeekOrigin origin) {
			throw new NotSupportedException("Seeking not allowed");
		}

		/// <summary>
		/// The length of the data managed by a StreamFile is unknown until
		/// fully read, so local length definitions are not supported.
		/// Calling this method throws a NotSupportedException.
		/// </summary>
		public override void SetLength(long value) {
			throw new NotSupportedException("Setting of length not allowed");
		}

		/// <summary>
		/// StreamFiles do not support write access.
		/// </summary>
		public override void Write (byte[] buffer, int offset, int count) {
			throw new NotSupportedException("Writing not allowed");
		}

		/// <summary>
		/// Closes a StreamFile and deallocates all internal resources.
		/// </summary>
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
			if (disposing) {
				try {
					DisposeFile();
				} finally {
					base.Dispose(true);
				}
			} else {
				try {
					FinalizeFile();
				} finally {
					base.Dispose(false);
				}
			}
		}

		private void DisposeFile() {
		    FinalizeFile();
		}
	}

	/// <summary>
	/// Base class for all Seek type filey.  A seek type file supports 
	/// read-only random access file operations.
	/// </summary>

    public class SeekFile: StreamFile {

		/// <summary>
		/// Internal use only.
		/// </summary>
        internal SeekFile() {
        }

		/// <summary>
		/// Internal use only.
		/// </summary>
        unsafe internal SeekFile(JadeSDK.SeekFile *file) : base((JadeSDK.StreamFile *) file) {
        }

		/// <summary>
		/// Internal use only.
		/// </summary>
        unsafe internal JadeSDK.SeekFile *as_stream_file() {
			return (JadeSDK.SeekFile *) my_file;
		}

		/// <summary>
		/// Returns wether or not a SeekFile object supports seek based
		/// access.
		///
		/// For SeekFiles, the return value is always true.
		/// </summary>
		public override bool CanSeek {
			get {
				bool result = true;
				return result;
			}	
		}

		/// <summary>
		/// Sets the position of the SeekFile relative to origin and
		/// returns the new position.
		/// </summary>
		unsafe public override long Seek (long offset, SeekOrigin origin) {
			if (my_file == null) {
				throw new ObjectDisposedException("File");
			}
			return JadeSDK.SeekFile.Seek(as_stream_file(), offset, origin);
		}
    }

	/// <summary>
	/// Implementation of a MemoryFile recieved from ZalnoVia.
	/// </summary>
    public class MemoryFile: SeekFile {
		/// <summary>
		/// Internal use only.
		/// </summary>
        unsafe internal MemoryFile(JadeSDK.MemoryFile *file) : base((JadeSDK.SeekFile *) file) {
        }

		/// <summary>
		/// Internal use only.
		/// </summary>
        unsafe internal JadeSDK.MemoryFile *as_mem_file() {
			return (JadeSDK.MemoryFile *) my_file;
		}

    }
}

using System;
using System.IO;

namespace ZalnoVia {
	/// <summary>
	/// Opening, reading and closing of StreamFile objects through JadeSDK.
	/// </summary>
	public partial class StreamFile {
		/// <summary>
		/// Opens the named file for sequential reading. Throws a
		/// FileNotFoundException when there is no such file.
		/// </summary>
		unsafe public StreamFile(string fileName) : this(JadeSDK.StreamFile.Open(fileName)) {
			// A null from JadeSDK.StreamFile.Open means the file could not be opened. my_file is
			// then null, so nothing is left open when this throws.
			if (my_file == null) {
				throw new FileNotFoundException("File not found", fileName);
			}
			SetFileName(fileName);
		}

		/// <summary>
		/// Reads up to count bytes into buffer at offset and returns how many
		/// were read; 0 at the end of the file.
		/// </summary>
		unsafe public override int Read(byte[] buffer, int offset, int count) {
			if (my_file == null) {
				throw new ObjectDisposedException("File");
			}
			// buffer is pinned while the native call writes at data + offset.
			fixed (byte *data = buffer) {
				return JadeSDK.StreamFile.Read(my_file, data + offset, count);
			}
		}

		/// <summary>
		/// Returns the length of the file in bytes.
		/// </summary>
		unsafe public override long Length {
			get {
				if (my_file == null) {
					throw new ObjectDisposedException("File");
				}
				return JadeSDK.StreamFile.Length(my_file);
			}
		}

		/// <summary>
		/// Closes the native file, once.
		/// </summary>
		unsafe private void FinalizeFile() {
			// my_file is nulled after Close, so a second call does nothing.
			if (my_file != null) {
				JadeSDK.StreamFile.Close(my_file);
				my_file = null;
			}
		}
	}
}

using System;
using System.IO;

namespace DalvoTra.LookUpLibrary.FileBTreeImpl
{
	// Summary:
	//     Adds a buffering layer on top of another stream.
	public class CxLinearBufferedStream : Stream
	{
		public CxLinearBufferedStream(Stream stream): this(stream,DEFAULT_BUFFER_SIZE){}
		
		public CxLinearBufferedStream(Stream stream, int bufferSize)
		{
			if (stream == null)
			{
				throw new ArgumentNullException("stream");
			}
			if (bufferSize <= 0)
			{
				throw new ArgumentOutOfRangeException("bufferSize");
			}
			this.m_Stream = stream;
			this.m_BufferSize = bufferSize;
			// A stream that can neither read nor write is treated as already closed.
			if (!this.m_Stream.CanRead && !this.m_Stream.CanWrite)
			{
				throw new InvalidOperationException("stream is closed");
			}
			// Length is read once here and afterwards changes only through writes and SetLength
			// made via this wrapper. It starts at 0 when the inner stream cannot seek.
			if (this.m_Stream.CanSeek)
			{
				this.m_Length = this.m_Stream.Length;
			}
		}

		// Properties:
		// Summary:
		//     Gets or sets the size of the buffer in bytes.
		// Returns:
		//     An integer representing the size of the buffer in bytes. The default
		//     size is 4096 bytes.
		// Exceptions:
		//   System.IO.IOException:
		//     A write operation failed.
		//   System.ArgumentOutOfRangeException:
		//     value is negative or zero.
		public int BufferSize
		{
			get
			{
				return this.m_BufferSize;
			}
			set
			{
				// Shrinking flushes and drops the buffer, and the next read or write allocates one
				// of the new size. Growing copies the old contents into the larger array.
				if (value < this.m_BufferSize)
				{
					this.Flush();
					this.m_Buffer = null;
				}
				else
				{
					byte[] newBuffer = new byte[value];
					if (this.m_Buffer != null)
					{
						Array.Copy(this.m_Buffer, newBuffer, this.m_BufferSize);
					}
					this.m_Buffer = newBuffer;
				}
				this.m_BufferSize = value;
			}
		}


		// Methods:
		// Summary:
		//     Closes the current instance and releases any resources associated with
		//     the current instance.
		public override void Close()
		{
			try
			{
				if (this.m_Stream == null)
				{
					return;
				}
				try
				{
					this.Flush();
				}
				finally
				{
					this.m_Stream.Close();
				}
			}
			finally
			{
				// These fields are cleared in the outer finally even if closing the inner stream
				// throws, so every later call sees the stream as closed.
				this.m_Stream = null;
				this.m_Buffer = null;
			}
		}
		
		
		//
		// Summary:
		//     Flushes the contents of the buffer to the wrapped stream.
		//
		// Exceptions:
		//   System.IO.IOException:
		//     A write operation failed.
		public override void Flush()
		{
			if (this.m_Stream == null)
			{
				throw new InvalidOperationException("stream is closed");
			}
			// The inner stream still sits at m_BufferPosition, so the dirty bytes land where they
			// were buffered.
			if (this.m_BufferDirty)
			{
				this.m_Stream.Write(this.m_Buffer, 0, this.m_BufferLength);
				this.m_BufferDirty = false;
			}
			// After the write the inner stream is at the buffer end. It is moved back only if the
			// logical position differs. Example: buffer at 100, length 50, position 120 leaves the
			// inner stream at 150, so it seeks to 120.
			if (this.m_Stream.CanSeek && this.m_Position != this.m_BufferPosition + (long)this.m_BufferLength)
			{
				this.m_Stream.Seek(this.m_Position, SeekOrigin.Begin);
			}
			// After a flush the buffer is empty and starts at the current position.
			this.m_BufferPosition = this.m_Position;
			this.m_BufferLength = 0;
		}
		
		
		//
		// Summary:
		//     Reads a block of bytes from the current stream and writes the data to
		//     a buffer.
		// Parameters:
		//   array:
		//     When this method returns, contains the specified byte array with the
		//     values between offset and (offset + count - 1) replaced by the characters
		//     read from the current stream.
		//   offset:
		//     The byte offset in array at which to begin reading.
		//   count:
		//     The maximum number of bytes to read.
		// Returns:
		//     An integer containing the number of bytes read into the specified byte
		//     array. Returns 0 when there are no more bytes left to be read.
		// Exceptions:
		//   System.ArgumentNullException:
		//     The array parameter is null.
		//
		//   System.IO.IOException:
		//     A write operation failed.
		//
		//   System.ArgumentException:
		//     The sum of offset and count is larger than the buffer parameter length.
		//
		//   System.ArgumentOutOfRangeException:
		//     The offset or count parameter is negative.
		public override int Read(byte[] array, int offset, int count)
		{
			long bufferOffset;
			int length;
			if (array == null)
			{
				throw new ArgumentNullException("array");
			}
			if (offset < 0)
			{
				throw new ArgumentOutOfRangeException("offset");
			}
			if (count < 0)
			{
				throw new ArgumentOutOfRangeException("count");
			}
			if (array.Length - offset < count)
			{
				throw new ArgumentException();
			}
			if (this.m_Stream == null)
			{
				throw new InvalidOperationException("stream is closed");
			}
			// A read past the end of a dirty buffer writes it out first, so the rest is read
			// from where the buffer ends.
			if (this.m_BufferDirty && this.m_Position + count > this.m_BufferPosition + this.m_BufferLength)
			{
				this.Flush();
			}
			// bufferOffset is the count of buffered bytes still unread from the current position.
			// Example: buffer at 100, length 50, position 130 gives 20. Outside the buffer it is
			// 0.
			if ((this.m_Position < this.m_BufferPosition) || (this.m_Position >= (this.m_BufferPosition + this.m_BufferLength)))
			{
				bufferOffset = 0L;
			}
			else
			{
				bufferOffset = this.m_BufferLength - (this.m_Position - this.m_BufferPosition);
			}
			if (bufferOffset <= 0L)
			{
				if (!this.m_Stream.CanRead)
				{
					throw new InvalidOperationException("read not supported");
				}
				if (this.m_BufferDirty)
				{
					this.Flush();
				}
				// Requests of at least one buffer size bypass the buffer.
				if (count >= this.m_BufferSize)
				{
					length = this.m_Stream.Read(array, offset, count);
					this.m_Position += length;
					return length;
				}
				if (this.m_Buffer == null)
				{
					this.m_Buffer = new byte[this.m_BufferSize];
				}
				this.m_BufferPosition = this.m_Position;
				length = this.m_Stream.Read(this.m_Buffer, 0, this.m_BufferSize);
				// At end of stream this returns 0 and leaves the position unchanged.
				if (length == 0)
				{
					this.m_BufferLength = 0;
					return 0;
				}
				this.m_BufferLength = length;
				bufferOffset = length;
			}
			if ((long)count > bufferOffset)
			{
				length = (int)bufferOffset;
			}
			else
			{
				length = count;
			}
			Array.Copy(this.m_Buffer, (int)(this.m_Position - this.m_BufferPosition), array, offset, length);
			// When the buffer holds fewer bytes than asked, the rest is read directly, and the
			// buffer is marked empty because the inner stream has moved past it.
			if (length < count)
			{
				int bufferIndex = this.m_Stream.Read(array, offset + length, count - length);
				length += bufferIndex;
				this.m_BufferLength = 0;
			}
			this.m_Position += length;
			return length;
		}
		//
		// Summary:
		//     Reads a byte from the stream and advances the position within the stream
		//     by one byte, or returns -1 if at the end of the stream.
		// Returns:
		//     The unsigned byte cast to an Int32, or -1 if at the end of the stream.
		//
		// Exceptions:
		//   System.IO.IOException:
		//     A write operation failed.
		public override int ReadByte()
		{
			if (this.m_Stream == null)
			{
				throw new InvalidOperationException("stream is closed");
			}
			if ((this.m_BufferLength == 0) && !this.m_Stream.CanRead)
			{
				throw new InvalidOperationException("read not supported");
			}
			byte[] oneByte = new byte[1];
			if (this.Read(oneByte, 0, 1) != 1)
			{
				return -1;
			}
			return oneByte[0];
		}
		//
		// Summary:
		//     Sets the current position of this stream to the given value.
		// Parameters:
		//   offset:
		//     The point relative to origin from which to begin seeking.
		//
		//   origin:
		//     Specifies the beginning, the end, or the current position as a reference
		//     point for offset, using a value of type System.IO.SeekOrigin.
		// Returns:
		//     The new position in the stream.
		// Exceptions:
		//   System.IO.IOException:
		//     A write operation failed.
		//
		//   System.IO.IOException:
		//     Seeking is attempted before the beginning of the stream.
		public override long Seek(long offset, SeekOrigin origin)
		{
			if (this.m_Stream == null)
			{
				throw new InvalidOperationException("stream is closed");
			}
			if (!this.m_Stream.CanSeek)
			{
				throw new InvalidOperationException("seek not supported");
			}
			this.Flush();
			this.m_Position = this.m_Stream.Seek(offset, origin);
			this.m_BufferPosition = this.m_Position;
			return this.m_Position;
		}


		public override void SetLength(long value)
		{
			if (value < 0L)
			{
				throw new ArgumentOutOfRangeException("value");
			}
			if (this.m_Stream == null)
			{
				throw new InvalidOperationException("stream is closed");
			}
			if (!this.m_Stream.CanSeek)
			{
				throw new InvalidOperationException("seek not supported");
			}
			if (!this.m_Stream.CanWrite)
			{
				throw new InvalidOperationException("write not supported");
			}
			// Pending bytes are flushed before the length changes, so they are not written after a
			// truncation.
			this.Flush();
			this.m_Stream.SetLength(value);
			this.m_Length = value;
		}
		//
		// Summary:
		//     Writes a block of bytes to the current stream using data from a buffer.
		// Parameters:
		//   array:
		//     The byte array from which to copy bytes to the current stream.
		//
		//   offset:
		//     The offset in the buffer at which to begin copying bytes to the current
		//     stream.
		//
		//   count:
		//     The number of bytes to write to the current stream.
		// Exceptions:
		//   System.ArgumentNullException:
		//     The array parameter is null.
		//
		//   System.IO.IOException:
		//     A write operation failed.
		//
		//   System.ArgumentException:
		//     The sum of offset and count is larger than the buffer parameter length.
		//
		//   System.ArgumentOutOfRangeException:
		//     The offset or count parameter is negative.
		public override void Write(byte[] array, int offset, int count)
		{
			int bufferLengthChange;
			if (array == null)
			{
				throw new ArgumentNullException("array");
			}
			if (offset < 0)
			{
				throw new ArgumentOutOfRangeException("offset");
			}
			if (count < 0)
			{
				throw new ArgumentOutOfRangeException("count");
			}
			if (array.Length - offset < count)
			{
				throw new ArgumentException();
			}
			if (this.m_Stream == null)
			{
				throw new InvalidOperationException("stream is closed");
			}
			if (!this.m_Stream.CanWrite)
			{
				throw new InvalidOperationException("write not supported");
			}
			// A clean buffer, or one whose end is not the current position, is flushed first.
			if (this.m_BufferLength > 0 && (!this.m_BufferDirty || this.m_Position != this.m_BufferPosition + this.m_BufferLength))
			{
				this.Flush();
			}
			// New data is first appended to an existing buffer up to its size, and the overflow
			// forces a flush. Example: size 4096 with 4000 buffered and 200 written appends 96,
			// flushes, then buffers the other 104.
			if (this.m_BufferLength > 0)
			{
				bufferLengthChange = this.m_BufferSize - this.m_BufferLength;
				if (bufferLengthChange > 0)
				{
					if (bufferLengthChange > count)
					{
						bufferLengthChange = count;
					}
					Array.Copy(array, offset, this.m_Buffer, this.m_BufferLength, bufferLengthChange);
					this.m_BufferDirty = true;
					this.m_BufferLength += bufferLengthChange;
					this.m_Position += bufferLengthChange;
					// Length only ever grows here.
					if (this.m_Position > this.m_Length)
					{
						this.m_Length = this.m_Position;
					}
					if (count == bufferLengthChange)
					{
						return;
					}
					offset += bufferLengthChange;
					count -= bufferLengthChange;
				}
				this.Flush();
			}
			// A large write flushes first, so earlier buffered bytes reach the inner stream before
			// it.
			if (count >= this.m_BufferSize)
			{
				this.Flush();
				this.m_Stream.Write(array, offset, count);
				this.m_Position += count;
				if (this.m_Position > this.m_Length)
				{
					this.m_Length = this.m_Position;
				}
				return;
			}
			if (count == 0)
			{
				return;
			}
			if (this.m_Buffer == null)
			{
				this.m_Buffer = new byte[this.m_BufferSize];
			}
			// A fresh buffer starts at the current logical position.
			this.m_BufferPosition = this.m_Position;
			Array.Copy(array, offset, this.m_Buffer, 0, count);
			this.m_BufferDirty = true;
			this.m_BufferLength = count;
			this.m_Position += count;
			if (this.m_Position > this.m_Length)
			{
				this.m_Length = this.m_Position;
			}
		}
		//
		// Summary:
		//     Writes a byte to the current position in the stream and advances the
		//     position within the stream by one byte.
		// Parameters:
		//   value:
		//     The byte to write to the stream.
		//
		// Exceptions:
		//   System.IO.IOException:
		//     A write operation failed.
		[CLSCompliant(false)]
		public override void WriteByte(byte value)
		{
			if (this.m_Stream == null)
			{
				throw new InvalidOperationException("stream is closed");
			}
			this.Write(new byte[] { value }, 0, 1);
		}
		
		// Summary:
		//     Gets a value indicating whether the instance supports reading.
		// Returns:
		//     true is the instance supports reading; otherwise, false.
		public override bool CanRead
		{
			get
			{
				return ((this.m_Stream != null) && this.m_Stream.CanRead);
			}
		}
		//
		// Summary:
		//     Gets a value indicating whether the instance supports seeking.
		// Returns:
		//     true is the instance supports seeking; otherwise, false.
		public override bool CanSeek
		{
			get
			{
				return ((this.m_Stream != null) && this.m_Stream.CanSeek);
			}
		}
		//
		// Summary:
		//     Gets a value indicating whether the instance supports writing.
		// Returns:
		//     true is the instance supports writing; otherwise, false.
		public override bool CanWrite
		{
			get
			{
				return ((this.m_Stream != null) && this.m_Stream.CanWrite);
			}
		}
		//
		// Summary:
		//     Gets the length in bytes of the stream.
		// Returns:
		//     A long value representing the length of the stream in bytes.
		//
		// Exceptions:
		//   System.IO.IOException:
		//     A write operation failed.
		public override long Length
		{
			get
			{
				if (this.m_Stream == null)
				{
					throw new InvalidOperationException("stream is closed");
				}
				return this.m_Length;
			}
		}
		//
		// Summary:
		//     Gets or sets the position within the stream.
		// Returns:
		//     The current position within the stream.
		// Exceptions:
		//   System.IO.IOException:
		//     A write operation failed.
		//
		//   System.ArgumentOutOfRangeException:
		//     value is negative.
		public override long Position
		{
			get
			{
				if (this.m_Stream == null)
				{
					throw new InvalidOperationException("stream is closed");
				}
				if (!this.m_Stream.CanSeek)
				{
					throw new InvalidOperationException("seek not supported");
				}
				return this.m_Position;
			}
			set
			{
				if (value < 0L)
				{
					throw new ArgumentOutOfRangeException("value");
				}
				if (this.m_Stream == null)
				{
					throw new InvalidOperationException("stream is closed");
				}
				if (!this.m_Stream.CanSeek)
				{
					throw new InvalidOperationException("seek not supported");
				}
				// Inside the buffered range, end included, only the pointer moves. Otherwise
				// pending bytes are flushed and the inner stream is repositioned.
				if ((value >= this.m_BufferPosition) && (value <= (this.m_BufferPosition + this.m_BufferLength)))
				{
					this.m_Position = value;
					return;
				}
				this.Flush();
				this.m_Stream.Seek(value, SeekOrigin.Begin);
				this.m_Position = value;
			}
		}

		/// <summary>
		/// Invariants: m_Buffer[0] sits at stream offset m_BufferPosition, and m_BufferLength of
		/// its bytes are valid. m_Position is the logical position, which can lie inside the
		/// buffer. m_Length changes only through writes and SetLength.
		/// </summary>
		private const int DEFAULT_BUFFER_SIZE = 4096;
		private byte[] m_Buffer;
		private int m_BufferSize;
		private int m_BufferLength;
		private long m_BufferPosition;
		private long m_Position;
		private long m_Length;
		private bool m_BufferDirty;
		private Stream m_Stream;
	}
}

using System;

namespace CYNEBEX.IO.SERIAL{

	/// <summary>
	/// Value type, so each copy holds its own deviceId and etype; Clear changes only this copy.
	/// </summary>
	public struct Error{
		public byte deviceId;
		public int etype;
		public Exception exception;

		/// <summary>
		/// Initializes a new instance of the <see cref="CYNEBEX.IO.SERIAL.Error"/> struct.
		/// </summary>
		/// <param name="deviceId">Device identifier.</param>
		/// <param name="etype">Etype.</param>
		/// <param name="exception">Exception.</param>
		public Error(byte deviceId,int etype,Exception exception=null){
			this.deviceId = deviceId;
			this.etype = etype;
			this.exception = exception;
		}

		/// <summary>
		/// Gets a value indicating whether this instance is error.
		/// </summary>
		/// <value><c>true</c> if this instance is error; otherwise, <c>false</c>.</value>
		public bool isError{get{ return 0 != etype; }}

		/// <summary>
		/// Clear this instance.
		/// </summary>
		public void Clear(){
			// exception is not reset, so after Clear it may still hold the last exception even
			// though isError is false.
			deviceId = 0;
			etype = 0;
		}

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents the current <see cref="CYNEBEX.IO.SERIAL.Error"/>.
		/// </summary>
		/// <returns>A <see cref="System.String"/> that represents the current <see cref="CYNEBEX.IO.SERIAL.Error"/>.</returns>
		public override string ToString ()
		{
			return string.Format ("deviceId:{0} etype:{1}",deviceId,etype);
		}
	}
}

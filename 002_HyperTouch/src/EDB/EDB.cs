/*
 * Reads the device's PIM database volume through coredll P/Invoke. ContactHelper and
 * AppointmentHelper share one sequence: enumerate database volumes until one named "pim.vol", open
 * a session on that volume, open a named database in the session, read records, then close the
 * database handle before the session handle. ContactHelper walks every record from the start of
 * the contacts database, decodes each record's property values by byte offset, and adds a Contact
 * for each record that has a phone number. AppointmentHelper instead seeks each record by oid.
 * Native holds the imported functions and the managed mirrors of the property structures whose
 * layout that decoding depends on.
 */
using System;
using System.Runtime.InteropServices;

namespace EDB
{
	/// <summary>
	/// Database의 using 방법은 <see cref="Native.CeCreateSession"/>으로 세션을 연 후,
	/// <see cref="Native.CeOpenDatabaseInSession"/>으로 데이터베이스의 oid handle을 
	/// 얻어오는 방식으로 진행된다.
	/// 이때 주는 정보는 DB의 이름과 볼륨정보를 주게 되며, 원하는 record를 얻기 위해
	/// DB내에서 seek를 한 후, <see cref="Native.CeReadRecordPropsEx"/>로 레코드를 읽는다.
	/// 데이터베이스에 사용되는 모든 handle과 메모리는 사용이 끝난 후 반드시 close해줘야 한다.
	/// close하지 않으면 치명적인 오류가 발생할수 있다.
	/// </summary>
	class Native
	{
		// Unicode, as the device passes strings: the volume's name is written into the string itself.
		[DllImport("coredll.dll", CharSet = CharSet.Unicode)]
		public static extern bool CeEnumDBVolumes(ref Guid pguid, string name, int dwSize);

		[DllImport("coredll.dll")]
		public static extern IntPtr CeCreateSession(ref Guid pguid);

		[DllImport("coredll.dll", CharSet = CharSet.Unicode)]
		public static extern IntPtr CeOpenDatabaseInSession(
			IntPtr lSession,
			ref Guid ceguid,
			ref int DBoid,
			string DBName,
			SORTORDERSPECEX order,
			int flags,
			CENOTIFYREQUEST req);

		[DllImport("coredll.dll")]
		public static extern int CeSeekDatabaseEx(IntPtr hDatabase, int dwSeekType, int dwValue, short wNumVals, IntPtr lpdwIndex);

		[DllImport("coredll.dll")]
		public static extern int CeReadRecordPropsEx(
			IntPtr hDatabase,		
			int flags,
			ref short NumPropQueries,
			IntPtr rgPropId,		
			ref IntPtr buf,			
			ref int dwBufsize,		
			IntPtr hHeap);

		[DllImport("coredll.dll")]
		public static extern int CeWriteRecordProps(
			IntPtr hDatabase,		
			int oidRecord,
			short NumPropQueries,
			IntPtr prgPropVal
		);

		[DllImport("coredll.dll")]
		public static extern bool CeBeginTransaction(
			IntPtr hSession,
			int IsolationLevel
		);

		[DllImport("coredll.dll")]
		public static extern bool CeEndTransaction(
			IntPtr hSession,
			bool fCommit
		);

		[DllImport("coredll.dll")]
		public static extern bool CeFlushDBVol(ref Guid pguid);

		[DllImport("coredll.dll")]
		public static extern int GetLastError();

		[DllImport("coredll.dll")]
		public static extern IntPtr LocalAlloc(uint flag, uint size);

		[DllImport("coredll.dll")]
		public static extern IntPtr LocalFree(IntPtr h);

		[DllImport("coredll.dll")]
		public static extern bool CloseHandle(IntPtr h);

		public class SORTORDERSPECEX
		{
			private Int16 wVersion;
			private Int16 wNumProps;
			private Int16 wKeyFlags;
			private Int16 wReserved;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)] private int[] rgPropID;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)] private int[] rgdwFlags;
			public SORTORDERSPECEX()
			{
				wVersion	= 0;
		        wNumProps	= 0;
				wKeyFlags	= 0;
				wReserved	= 0;
				rgPropID	= new int[16];
				rgdwFlags	= new int[16];
			}
		};

		public class CENOTIFYREQUEST
		{
			private Int32 dwSize;
			private IntPtr hwnd;		
			private Int32 dwFlags;
			private IntPtr hHeap;		
			private Int32 dwParam;
			public CENOTIFYREQUEST()
			{            
				dwSize	= 0;
				hwnd	= IntPtr.Zero;
				dwFlags	= 0;
				hHeap	= IntPtr.Zero;
				dwParam = 0;
			}
		}

		/// <summary>
		/// Each property value marshals as 16 bytes: a 4-byte id, two 2-byte fields, then the
		/// 8-byte union at offset 8. The readers below decode these offsets from raw bytes instead
		/// of marshaling this class.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
			public class CEPROPVAL
		{
			public IntPtr		propid;		
			public Int16		wLenData;
			public Int16		wFlags;
			public CEVALUNION	val;
		}

		/// <summary>
		/// All members overlap at offset 0, so the same 8 bytes are read as whichever type the
		/// property's id declares.
		/// </summary>
		[StructLayout(LayoutKind.Explicit)]
			public class CEVALUNION
		{
			[FieldOffset(0)]			public Int16 iVal;
			[FieldOffset(0)]			public UInt16 uiVal;
			[FieldOffset(0)]			public Int32 lVal;
			[FieldOffset(0)]			public UInt32 uLVal;
			[FieldOffset(0)]			public long filetime;// Actually a FILETIME structure
			[FieldOffset(0), MarshalAs(UnmanagedType.LPWStr)]			public string lpwstr;
			[FieldOffset(0)]			public CEBLOB blob;
			[FieldOffset(0), MarshalAs(UnmanagedType.Bool)]			public bool boolVal;
			[FieldOffset(0)]			public double dblVal;
		}

		public class FILETIME
		{
			private int dwLowDateTime;
			private int dwHighDateTime;
		}

		public class CEBLOB
		{
			private int dwCount;
			private IntPtr bytes;
		}

		public enum PropValType
		{
			CEVT_I2			= (2),
			CEVT_UI2		= (2|0x00000010),
			CEVT_I4			= (3),
			CEVT_UI4		= (3|0x00000010),
			CEVT_FILETIME	= (0x00000040),
			/// <summary>
			/// 16|0x0F is 31 (0x1F). This equals the low 16 bits of the contact string property ids
			/// matched in ContactHelper, such as 0x80001F.
			/// </summary>
			CEVT_LPWSTR		= (16 | 0x0000000F),
			CEVT_BLOB		= (0x00000041),
			CEVT_BOOL		= (11),
			CEVT_R8			= (5),
		}
	}


	class ContactHelper
	{
		/// <summary>
		/// Set by each read call and shared by its steps: Volume ends as the pim.vol volume, and
		/// the session and database handles are opened on it and closed at the end of the same
		/// call.
		/// </summary>
		private Guid	Volume;
		private IntPtr	hSession;
		private	IntPtr	hDB;

		public class Contact
		{
			public string name;
			public string phone;
			public byte[] blob = null;

			public Contact(string n, string p)
			{
				name	= (string)n.Clone();
				phone	= (string)p.Clone();
			}
			public Contact(string n, string p, byte [] b)
			{
				name	= (string)n.Clone();
				phone	= (string)p.Clone();
				blob	= b;
			}
		}

		/// <summary>
		/// Appends to Contacts and never clears it. It returns with Contacts unchanged if no
		/// pim.vol volume is found, or if the session or database cannot be opened; a handle of -1
		/// counts as failure.
		/// </summary>
		public unsafe void ReadContactDatabase(ref System.Collections.ArrayList Contacts)
		{
			Volume	        = new System.Guid();
			byte [] b = Volume.ToByteArray();
			b[0] = 255;
			Volume = new System.Guid(b);
			bool flag = false;
			string s = "                                      ";
			// Each call advances Volume to the next volume; the loop stops on the first volume
			// named "pim.vol", leaving Volume pointing at it for the session and open calls.
			while(Native.CeEnumDBVolumes(ref Volume, s, s.Length))
			{
				string name = s.Substring(0, s.IndexOf("\0"));
				if(name == "pim.vol")
				{
					flag = true;
					break;
				}
			}
			if(!flag)
				return;
			
			hSession = Native.CeCreateSession(ref Volume);
			if( hSession == (IntPtr)0 - 1)
					return;

			int oid = 0;
			// Open flag 1 (CEDB_AUTOINCREMENT) moves the seek position forward after each read,
			// which is what lets the loop below read successive records without seeking again.
			hDB = Native.CeOpenDatabaseInSession ( hSession,
												   ref Volume,
												   ref oid,
												   "Contacts Database",
												   null,
												   1,
												   null
											     );
			if( hDB == (IntPtr)0-1)
			{
				Native.CloseHandle(hSession);
				return;
			}

			// Seek type 2 puts the position at the first record.
			Native.CeSeekDatabaseEx(hDB, 2, 0, 0, IntPtr.Zero);
			Int16	cPropID	= 0;
			int		bufSize = 0;
			IntPtr	buf		= IntPtr.Zero;
			int		result;
		
			// With a null property-id array every property of the record is read, and the call
			// writes the number it returned back into cPropID, which sizes the decoding below.
			cPropID	= 2; 

			do 
			{
				// Each pass allocates a fresh 1024-byte zero-filled buffer and resets bufSize to
				// match; the buffer is freed at the end of the same pass, or before the break when
				// the read fails.
				buf		= Native.LocalAlloc(0x0040, 1024);
				bufSize = 1024;
				// Read flag 1 allows the call to reallocate buf if 1024 bytes is too small, which
				// is why buf and bufSize are passed by ref. A zero result ends the loop.
				result	= Native.CeReadRecordPropsEx(hDB, 1, ref cPropID, IntPtr.Zero, ref buf, ref bufSize, IntPtr.Zero);
				if(result == 0)
				{
					Native.LocalFree(buf);
					break;
				}

				// Only the fixed 16-byte entries are copied. The strings and blobs they point to
				// remain inside buf, so they are read before buf is freed.
				byte[] lptr = new byte[cPropID*16];
				Marshal.Copy(buf, lptr, 0, cPropID*16);
				string Name = "";
				string hPhone = "";
				string mPhone = "";
				string wPhone = "";
				byte [] img = null;

				for(int i =0; i < cPropID; i++)
				{
					int index = i*16;
					// Little-endian assembly: bytes 1F 00 80 00 give 0x0080001F, the contact name
					// id. Bytes 8–11 are the union's first word and bytes 12–15 its second.
					int propid = lptr[index+3] << 24 | lptr[index+2] << 16 | lptr[index+1] << 8 | lptr[index];
					int legnth =  lptr[index+11] << 24 |lptr[index+10] << 16 | lptr[index+9] << 8 | lptr[index+8];
					IntPtr val2 = (IntPtr)legnth;
					IntPtr val = (IntPtr)(lptr[index+15] << 24 | lptr[index+14] << 16 | lptr[index+13] << 8 | lptr[index+12]);
				
					switch(propid)
					{
							// Contact Name
						case 0x80001F:
							// For a string property the union's first word is the string pointer,
							// so val2, not val, is read.
							Name	= Marshal.PtrToStringUni(val2);
							break;
							// Home Phone
						case 0x96001F:
							hPhone	= Marshal.PtrToStringUni(val2);
							break;
							// Mobile Phone
						case 0x97001F:
							mPhone	= Marshal.PtrToStringUni(val2);
							break;
							// Office Phone
						case 0x99001F:
							wPhone	= Marshal.PtrToStringUni(val2);
							break;
							// Thumnail
						case 0xFF0064:
							// For a blob the first word is the byte count and the second the data
							// pointer, in CEBLOB's field order.
							img		= new byte[legnth];
							Marshal.Copy(val, img, 0, legnth);
							break;
					}
				}
				// Phone priority is home, then mobile, then office. A record with none of them is
				// not added.
				if(hPhone == "")
					hPhone = mPhone;
				if(hPhone == "")
					hPhone = wPhone;
				if(hPhone != "")
				{
					if(img == null)
					{						
						Contact c = new Contact(Name, hPhone);
						Contacts.Add(c);
					}
					else
					{
						Contact c = new Contact(Name, hPhone, img);
						Contacts.Add(c);
					}
				}
				Native.LocalFree(buf);
			} while (result > 0);

			// The database handle is closed before the session it was opened in.
			Native.CloseHandle(hDB);
			Native.CloseHandle(hSession);
		}

		// Contact정렬을 위한 클래스
		public class MyComparer : System.Collections.IComparer
		{
			/// <summary>
			/// Orders contacts by name with string.CompareTo; both arguments must be Contact
			/// instances.
			/// </summary>
			public int Compare(Object x, Object y)
			{
				Contact xc = x as Contact;
				Contact yc = y as Contact;
				return xc.name.CompareTo(yc.name);
			}
		}
	}



	class AppointmentHelper
	{
		private Guid	Volume;
		private IntPtr	hSession;
		private	IntPtr	hDB;
		/// <summary>
		/// Opens the appointments database the same way as ReadContactDatabase, then seeks each oid
		/// in oids with seek type 1 and reads that record's properties. Every path returns 0.
		/// </summary>
		public unsafe int ReadAppointmentDatabase(uint [] oids)
		{
			Volume			= new System.Guid();
			byte [] b = Volume.ToByteArray();
			b[0] = 255;
			Volume = new System.Guid(b);
			bool flag = false;
			string s = "                                      ";
			while(Native.CeEnumDBVolumes(ref Volume, s, s.Length))
			{
				string name = s.Substring(0, s.IndexOf("\0"));
				if(name == "pim.vol")
				{
					flag = true;
					break;
				}
			}
			if(!flag)
				return 0;
			
			hSession = Native.CeCreateSession(ref Volume);
			if( hSession == (IntPtr)0 - 1)
				return 0;

			int oid = 0;
			hDB = Native.CeOpenDatabaseInSession ( hSession,
				ref Volume,
				ref oid,
				"Appointments Database",
				null,
				1,
				null
				);
			if( hDB == (IntPtr)0-1)
			{
				Native.CloseHandle(hSession);
				return 0;
			}

			Native.CeSeekDatabaseEx(hDB, 2, 0, 0, IntPtr.Zero);
			Int16	cPropID	= 0;
			int		bufSize = 0;
			IntPtr	buf		= IntPtr.Zero;
			int		result;
		
			cPropID	= 2; 

			//Appointment
			for(int k=0; k<oids.Length; k++)
			{
				if(Native.CeSeekDatabaseEx(hDB, 1, (int)oids[k], 0, IntPtr.Zero) > 0)
				{
					// buf is zero and bufSize is 0 before each read, so the call allocates the
					// buffer itself. It is freed and reset after each record so the next read
					// allocates again.
					result	= Native.CeReadRecordPropsEx(hDB, 1, ref cPropID, IntPtr.Zero, ref buf, ref bufSize, IntPtr.Zero);
					if(result == 0)
						break;

					byte[] lptr = new byte[cPropID*16];
					Marshal.Copy(buf, lptr, 0, cPropID*16);
					byte [] img = null;
					Int64 dt = 0;
				
					for(int i =0; i < cPropID; i++)
					{
						int index = i*16;
						int propid = lptr[index+3] << 24 | lptr[index+2] << 16 | lptr[index+1] << 8 | lptr[index];
						int legnth =  lptr[index+11] << 24 |lptr[index+10] << 16 | lptr[index+9] << 8 | lptr[index+8];
						int vallegnth	     = lptr[index+15] << 24 | lptr[index+14] << 16 | lptr[index+13] << 8 | lptr[index+12];
						IntPtr val = (IntPtr)(vallegnth);
				
						switch(propid)
						{
							case 0x22000B:
								break;
							//DESC
							case 0x44000B:
								break;
							//TIME
							case 0x10420040:
								// A FILETIME's low word is at bytes 8–11 and its high word at
								// 12–15. The uint cast stops a low word such as 0xFFFFFFFF from
								// being sign-extended to -1: high 1, low 0xFFFFFFFF gives
								// 0x1FFFFFFFF.
								dt = ((Int64)vallegnth << 32) + (uint)legnth;
								break;
							//BLOB
							case 0x203F0064:
								img		= new byte[legnth];
								Marshal.Copy(val, img, 0, legnth);
								break;
						}
					}

					// Test Code
					try
					{
						DateTime dateTime = DateTime.FromFileTime(dt);
					}
					catch ( Exception ) 
					{
					}


					Native.LocalFree(buf);
					buf = IntPtr.Zero;
					bufSize = 0;
				}
			}
			Native.CloseHandle(hDB);
			Native.CloseHandle(hSession);
			return 0;
		}
	}
}

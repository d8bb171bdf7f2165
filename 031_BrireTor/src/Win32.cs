namespace BrireTor
{

using System;
using System.Text;
using System.Runtime.InteropServices;

   internal class Win32
   {
      /// <summary>
      /// This fixed 36-byte layout matches a 32-bit process, where each IntPtr takes 4 bytes at
      /// offsets 8 and 12.
      /// </summary>
      [StructLayout (LayoutKind.Explicit, Size = 36)]
      public struct SystemInfo
      {
         /// <summary>
         /// dwOemId and the two 16-bit fields below share bytes 0 to 3, so they are two views of
         /// the same data.
         /// </summary>
         [FieldOffset (0)]
         public UInt32 dwOemId;
         [FieldOffset (0)]
         public UInt16 wProcessorArchitecture;
         [FieldOffset (2)]
         public UInt16 wReserved;
         [FieldOffset (4)]
         public UInt32 dwPageSize; 
         [FieldOffset (8)]
         public IntPtr lpMinimumApplicationAddress; 
         [FieldOffset (12)]
         public IntPtr lpMaximumApplicationAddress; 
         [FieldOffset (16)]
         public UInt32 dwActiveProcessorMask; 
         [FieldOffset (20)]
         public UInt32 dwNumberOfProcessors; 
         [FieldOffset (24)]
         public UInt32 dwProcessorType;
         [FieldOffset (28)]
         public UInt32 dwAllocationGranularity; 
         [FieldOffset (32)]
         public UInt16 wProcessorLevel; 
         [FieldOffset (34)]
         public UInt16 wProcessorRevision; 
      }

      /// <summary>
      /// CharSet.Auto binds to the wide-character entry point on current Windows, so strings and
      /// buffers are marshalled as UTF-16.
      /// </summary>
      [DllImport ("kernel32.dll", EntryPoint = "GetVolumeInformation", CharSet=CharSet.Auto)]
      public static extern bool GetVolumeInformation (
         string   lpRootPathName,
         StringBuilder   lpVolumeNameBuffer,
         int  nVolumeNameSize,
         /* VAR */ ref uint    lpVolumeSerialNumber,
         /* VAR */ ref uint    lpMaximumComponentLength,
         /* VAR */ ref uint    lpFileSystemFlags,
         StringBuilder   lpFileSystemNameBuffer,
         int  nFileSystemNameSize
         );

      [DllImport ("kernel32.dll", EntryPoint = "GetSystemInfo", SetLastError=true, CallingConvention=CallingConvention.StdCall)] 
      public static extern void GetSystemInfo (
         out SystemInfo   lpSystemInfo
         );

      [DllImport ("user32.dll", EntryPoint = "GetSystemMetrics", SetLastError=true, CallingConvention=CallingConvention.StdCall)] 
      static extern int GetSystemMetrics (
         int    nIndex
         );

      private const int SM_REMOTESESSION = 0x1000;  

      /// <summary>
      /// Invokes the Win32 function "GetVolumeInformation" declared in "kernel32.dll".
      /// </summary>
      /// <param name="aRootName">The <b>UNC</b> name of the root directory, or a partial <b>UNC</b> name, specifying \\computername\sharename\.</param>
      /// <param name="aVolumeName">A pointer to a buffer that receives the name of the volume associated with the root directory specified by the aRootName.</param>
      /// <param name="aVolumeSerialNumber">A pointer to a variable that receives the volume serial number.</param>
      /// <param name="aMaxComponentLen">A pointer to a variable that receives the maximum length, in <b>TCHARs</b>, of a file name component supported by the specified file system.</param>
      /// <param name="aFileSystemFlags">A pointer to a variable that receives flags associated with the specified file system.</param>
      /// <param name="aFileSystemName">A pointer to a buffer that receives the name of the file system, for example, the FAT file system or the NTFS file system.</param>
      /// <returns><code>true</code> when the operation was successfull, otherwise <code>false</code>.</returns>
      public static bool GetVolumeInformation (
                         string aRootName,
                         out string aVolumeName, 
                         out uint aVolumeSerialNumber, 
                         out uint aMaxComponentLen, 
                         out uint aFileSystemFlags, 
                         out string aFileSystemName
                         )
      {
         // These start at zero because a ref argument must be assigned before the call.
         uint VolumneSerialNumber = 0;
         uint MaxComponentLen = 0;
         uint FileSystemFlags = 0;

         // The capacity here must equal the size argument of 1024 passed below, which counts
         // characters, not bytes.
         StringBuilder VolumeName = new StringBuilder (1024);
         StringBuilder FileSystemName = new StringBuilder (1024);

         bool Result = GetVolumeInformation (
                                                aRootName, 
                                                VolumeName, 
                                                1024,
                                                ref VolumneSerialNumber, 
                                                ref MaxComponentLen, 
                                                ref FileSystemFlags, 
                                                FileSystemName, 
                                                1024
                                             );

         // Outputs are copied even when Result is false, so callers must check the return value
         // before trusting them.
         aVolumeSerialNumber = VolumneSerialNumber;
         aMaxComponentLen = MaxComponentLen;
         aFileSystemFlags = FileSystemFlags;
      
         aVolumeName = VolumeName.ToString ();
         aFileSystemName = FileSystemName.ToString ();

         return Result;
      }

      public static uint GetNumberOfProcessors ()
      {
         SystemInfo  lInfo = new SystemInfo ();

         // The out call overwrites the whole structure, so the earlier initialization only
         // satisfies definite assignment.
         GetSystemInfo (out lInfo); 

         return lInfo.dwNumberOfProcessors;
      }

      public static bool IsRemoteSession ()
      {
         // A non-zero result means the process runs in a Remote Desktop client session.
         int aResult = GetSystemMetrics (SM_REMOTESESSION); 

         return aResult != 0;
      }
   }
}

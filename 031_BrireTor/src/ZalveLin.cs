namespace BrireTor
{
   using System;
   using System.Security.Cryptography;
   using System.Text;
   using Microsoft.Win32;

   /// <summary>
   /// Registration key of one product edition or add-on: a key of two parts kept in the current
   /// user's registry under the product's path. Keys are issued by the vendor for the machine code
   /// that GetHardwareDependentKey gives; no key is issued here, so a key entered here is never
   /// accepted and a product without one stays unregistered.
   /// </summary>
   public class ZalveLin
   {
      /// <summary>
      /// Expiration date of a key that does not expire.
      /// </summary>
      public static readonly DateTime MAX_EXPIRATION_DATE = new DateTime (9999, 12, 31);

      private const string KEY_VALUE_NAME = "Key";

      private string mAppName;
      private string mCopyName;
      private string[] mRegistryPath;
      private NxRegistrationOptions mOptions;

      public ZalveLin (string aAppName, string aCopyName, string[] aRegistryPath, NxRegistrationOptions aOptions)
      {
         mAppName = aAppName;
         mCopyName = aCopyName;
         mRegistryPath = aRegistryPath;
         mOptions = aOptions;
      }

      public ZalveLin (string aAppName, string aCopyName, string[] aRegistryPath)
         : this (aAppName, aCopyName, aRegistryPath, NxRegistrationOptions.None)
      {
      }

      /// <summary>
      /// Length of the second part of a key.
      /// </summary>
      public int SecondKeyLength
      {
         get { return 20; }
      }

      private string KeyPath
      {
         get { return String.Join ("\\", mRegistryPath) + "\\" + mAppName + (Utils.IsEmpty (mCopyName) ? "" : " " + mCopyName); }
      }

      /// <summary>
      /// Part 0 or 1 of the stored key, or null when none is stored.
      /// </summary>
      public string GetCurrentKeyValue (int aIndex)
      {
         using (RegistryKey lKey = Registry.CurrentUser.OpenSubKey (KeyPath))
         {
            return lKey == null ? null : lKey.GetValue (KEY_VALUE_NAME + aIndex) as string;
         }
      }

      /// <summary>
      /// Checks the stored key: a negative result when none is stored, otherwise as ValidateKey(k1, k2).
      /// </summary>
      public int ValidateKey ()
      {
         string lKey1 = GetCurrentKeyValue (0);
         string lKey2 = GetCurrentKeyValue (1);
         if (lKey1 == null && lKey2 == null)
            return -1;
         return ValidateKey (lKey1, lKey2);
      }

      /// <summary>
      /// 0 for a valid key, 1 for a key of the wrong form, 2 for a key not valid for this product
      /// and machine.
      /// </summary>
      public int ValidateKey (string aKey1, string aKey2)
      {
         if (Utils.IsEmpty (aKey1) || aKey2 == null || aKey2.Length != SecondKeyLength)
            return 1;
         return 2;
      }

      /// <summary>
      /// Stores a valid key; any other key raises EZalveLinError.
      /// </summary>
      public void Register (string aKey1, string aKey2)
      {
         if (ValidateKey (aKey1, aKey2) != 0)
            throw new EZalveLinError ("The registration key is not valid for " + mAppName + ".");
         using (RegistryKey lKey = Registry.CurrentUser.CreateSubKey (KeyPath))
         {
            lKey.SetValue (KEY_VALUE_NAME + 0, aKey1);
            lKey.SetValue (KEY_VALUE_NAME + 1, aKey2);
         }
      }

      /// <summary>
      /// Code of this product on this machine, which the vendor issues a key for.
      /// </summary>
      public string GetHardwareDependentKey ()
      {
         byte[] lHash = MD5.Create ().ComputeHash (Encoding.UTF8.GetBytes (
            mAppName + "|" + Environment.MachineName + "|" + Environment.ProcessorCount + "|" + (int)mOptions));
         string lCode = BitConverter.ToString (lHash, 0, 8).Replace ("-", "");
         return lCode.Substring (0, 4) + "-" + lCode.Substring (4, 4) + "-" + lCode.Substring (8, 4) + "-" + lCode.Substring (12, 4);
      }

      /// <summary>
      /// Limits that a valid key grants. No key is valid here (see the class summary), so the
      /// key is refused with EZalveLinError.
      /// </summary>
      public void GetKeyProperties (string aKey1, string aKey2, out byte aProductCode, out DateTime aExpirationDate,
         out byte aCPUCount, out byte aInstanceCount, out byte aDeskTopCount, out byte[] aReserved)
      {
         throw new EZalveLinError ("The registration key is not valid for " + mAppName + ".");
      }
   }
}

/*
 * Static helpers: a null-or-empty string test and a byte-by-byte array comparison that stops at
 * the first mismatch.
 */
namespace BrireTor					 	
{
   using System;

   internal class Utils
   {
      public static bool IsEmpty (string aValue)
      {
         return ((aValue == null) || (aValue == String.Empty));
      }

      public static bool ByteArraysEqual (byte[] aSource, byte[] aDest)
      {
         // Differing lengths return false at once; a null array throws here.
         if (aSource.Length != aDest.Length)
            return false;

         bool lEqual = true;

         for (int Loop = 0; Loop < aSource.Length; Loop++)
         {
            if (aSource[Loop] != aDest[Loop])
            {
               lEqual = false;
               break;
            }
         } // for Loop

         return lEqual;
      }
   }
}

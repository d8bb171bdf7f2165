/*
 * Exception carrying only a caller-supplied message, handed unchanged to Exception.
 */
namespace BrireTor
{
   using System;

   public class EZalveLinError : Exception
   {
      public EZalveLinError (string aErrorMessage)
         : base (aErrorMessage)
      {
      }
   }
}

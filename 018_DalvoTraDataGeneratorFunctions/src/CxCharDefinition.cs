/*
 * Declares the scrambling-operation kinds and the delegate shapes that mask objects use to
 * produce, check and step symbols, either alone or against a CxSubMaskSet or symbol list.
 */
using System.Collections;
using DalvoTra.Utils;

namespace DalvoTra.DataGenerator.Functions
{
	public enum NxScramblingOperation { None, AsIs, UpperCase, LowerCase, Delete, Separator, Overwrite }
	public delegate bool DxCheckSymbol( char val ); 
	public delegate bool DxCheckSymbolFromSet( char prevSymbol, CxSubMaskSet mask ); 
	public delegate char DxGetNextSymbol ( char prevSymbol, out bool isOverFlow );
	public delegate char DxGetNextSymbolFromSet ( char prevSymbol, out bool isOverFlow, CxSubMaskSet mask );
	public delegate string DxGetSymbol ();
	public delegate string DxGetSymbolFromSet ( IList symbolSet );
}

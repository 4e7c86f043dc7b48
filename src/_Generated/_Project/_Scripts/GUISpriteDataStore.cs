/*
 * Plain data holders for bitmap font text. GUIFontChar keeps one glyph's metrics and kerning from
 * a .fnt file. GUIFontCashedData keeps the font-wide header values plus dictionaries of glyphs by
 * character id and page textures by page number. GUIFontSpriteData keeps the per-character layout
 * data used to build a sprite for each drawn character. None of them parse or render; they only
 * initialise and clear fields.
 */
using UnityEngine;
using System.Collections.Generic;

// font character data cached from parsing the .fnt file
internal class GUIFontChar
{
	internal byte _page;
	internal byte _chnl;
	internal short _charId;
	internal short _xOffset;
	internal short _yOffset;
	internal ushort _xCoOrd;
	internal ushort _yCoOrd;
	internal ushort _width;
	internal ushort _height;
	internal ushort _xAdvance;
	
	/// <summary>
	/// Kerning amounts are stored as signed bytes keyed by a short character id. InitialiseData
	/// empties this dictionary along with the other fields.
	/// </summary>
	internal Dictionary<short, sbyte> _kerningDictionary;


	internal GUIFontChar()
	{
		_kerningDictionary = new Dictionary<short, sbyte>();
		InitialiseData();
	}
	
	/// <summary>
	/// Resets every field and empties the kerning dictionary without reallocating it, so one
	/// instance can be refilled in place.
	/// </summary>
	internal void InitialiseData()
	{
		_page = 0;
		_chnl = 0;
		_charId = 0;
		_xOffset = 0;
		_yOffset = 0;
		_xCoOrd = 0;
		_yCoOrd = 0;
		_width = 0;
		_height = 0;
		_xAdvance = 0;
		_kerningDictionary.Clear();
	}
	
	internal bool HasKerningPairs()
	{
		// check if kerning data has entries...
		return (_kerningDictionary != null) && (_kerningDictionary.Count > 0);
	}
	
}


public class GUIFontSpriteData
{
	/// <summary>
	/// cached data for single character, sprite creation
	/// </summary>
	public int _charNumber;
	public int _lineNumber;
	public byte _pageNumber;
	public byte _channelNumber;
	public byte _yOffset;
	public Rect _uvCoOrds;
	public Rect _quadCoOrds;
	public short _charId;
	public ushort _charWidth;
	public Vector2 _worldCoOrds;
	public GameObject _gameObject;
	
	public Rect _glyphRectWorld;
	public Rect _glyphRectScreen;
	
	public byte   _break;
	public uint _style;

	internal GUIFontSpriteData()
	{
		_charNumber = 0;
		_lineNumber = 0;
		_pageNumber = 0;
		_channelNumber = 0;
		_yOffset = 0;
		_uvCoOrds = new Rect();
		_quadCoOrds = new Rect();
		// In this constructor _charId starts at -1, while every other numeric field starts at 0.
		_charId = -1;
		_charWidth = 0;
		_worldCoOrds = new Vector2();
		_gameObject = null;
		_break = 0;
		_style = 0;
	}
	
	public GUIFontSpriteData(	short		charId,
	                 ushort		charWidth,
	                 Rect		quadCoOrds,
	                 Rect		uvCoOrds,
	                 Vector2	worldCoOrds,
	                 byte		channelNum,
	                 int		charNum = 0,
	                 int		lineNum = 0,
	                 byte		pageNum = 0,
	                 byte		yOffset = 0,
	                 uint		style = 0
	                 )
	{
		_charNumber		= charNum;
		_lineNumber		= lineNum;
		_pageNumber		= pageNum;
		_channelNumber	= channelNum;
		_yOffset		= yOffset;
		_uvCoOrds		= uvCoOrds;
		_quadCoOrds		= quadCoOrds;
		_charId			= charId;
		_charWidth		= charWidth;
		_worldCoOrds	= worldCoOrds;
		_gameObject		= null;
		_break 			= 0;
		_style			= style;
	}

}


 
// fnt file parser for improved processing performance
// ...this is the cached data
internal class GUIFontCashedData
{
	internal string	_fontName;
	internal string	_fontCharset;
	/// <summary>
	/// Header values are stored as object and start as null, so an unset value differs from a zero.
	/// Readers must cast them.
	/// </summary>
	internal object	_fontSize;
	
	internal object	_fontBold;
	internal object	_fontItalic;
	internal object	_fontUnicode;
	internal object	_fontStretchH;
	internal object	_fontSmooth;
	internal object	_fontOutline;

	internal object	_fontLineHeight;
	internal object	_fontBase;
	internal object	_fontScaleW;
	internal object	_fontScaleH;
	internal object	_fontPacked;
	internal object	_fontPages;
	internal object	_fontAlphaChnl;
	internal object	_fontRedChnl;
	internal object	_fontGreenChnl;
	internal object	_fontBlueChnl;
	internal object	_fontCharCount;
	internal object _fontDistance;
	
	internal Dictionary<short, GUIFontChar> _charDictionary;  // main dictionary of characters in this font
	
	internal Dictionary<byte, Texture> _pageDictionary; // main dictionary of pages in this font
	
	

	/// <summary>
	/// The dictionaries are created once and only emptied after that. ClearCashedData nulls every
	/// header field and clears both dictionaries.
	/// </summary>
	internal GUIFontCashedData()
	{
		_charDictionary		= new Dictionary<short, GUIFontChar>();
		_pageDictionary		= new Dictionary<byte, Texture>();
		ClearCashedData();
	}

	internal void ClearCashedData()
	{
		 _fontName		= null;
		 _fontCharset	= null;
		 _fontSize		= null;

		 _fontBold		= null;
		 _fontItalic	= null;
		 _fontUnicode	= null;
		 _fontStretchH	= null;
		 _fontSmooth	= null;
		 _fontOutline	= null;

		 _fontLineHeight	= null;
		 _fontBase		= null;
		 _fontScaleW	= null;
		 _fontScaleH	= null;
		 _fontPacked	= null;
		 _fontPages		= null;
		 _fontAlphaChnl	= null;
		 _fontRedChnl	= null;
		 _fontGreenChnl	= null;
		 _fontBlueChnl	= null;
		 _fontCharCount	= null;
		 _fontDistance	= null;
		
		_charDictionary.Clear();
		_pageDictionary.Clear();
	}
	
}

/*
 * Builds a mesh of textured quads from a string, one quad per character made of two triangles with
 * six unshared vertices. Each character's width and sprite UVs come through SpriteFontDecode and
 * FontDict. Property setters store the new value and, when it changed or no mesh exists yet, call
 * ReCreateWithoutMaterial or ReCreateWithMaterial; both make sure a MeshFilter and MeshRenderer
 * exist and then run CreateMesh. CreateMesh calls CalcSize to split the lines and measure the
 * block, then lays out each row using the anchor and alignment offsets. When bounds are set,
 * ReCreateSize derives characterSize from the last measured text so it fits them. Instances can
 * share meshes through a static table keyed by the layout inputs.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Xml;

[AddComponentMenu("URSE/Sprite Text Mesh")]
public class SpriteTextMesh : MonoBehaviour {
	
	public string text = "Sprite text";
	public float letterSpacing = 0;
	public float lineSpacing = 0;
	public float characterSize = 1;
	/// <summary>
	/// textWidth and textHeight are outputs of CalcSize in world units, scaled by localScale. Their
	/// property setters ignore writes.
	/// </summary>
	public float textWidth;
	public float textHeight;
	/// <summary>
	/// This is the target box in world units for ReCreateSize; a zero in either dimension turns
	/// fitting off.
	/// </summary>
	public float textBoundsWidth = 0.0f;
	public float textBoundsHeight = 0.0f;
	/// <summary>
	/// This is the upper limit on the fitted size; zero or less means no limit.
	/// </summary>
	public float maxCharacterSize = 0.0f;
	public TextAnchor anchor = TextAnchor.UpperLeft;
	public TextAlignment alignment = TextAlignment.Left;
	
	public Color vertexColor = Color.white;
	public Font spriteFont = null;
	
	public bool rebuildMesh = false;
	
	/// <summary>
	/// Null means the mesh is not built yet, which makes every setter rebuild even when its value
	/// is unchanged.
	/// </summary>
	public Mesh _me = null;
	
	/// <summary>
	/// Maps mesh name to Mesh and is shared by every instance that rebuilds with sharemesh true.
	/// </summary>
	static Hashtable sharedmeshes = new Hashtable();
	private SpriteFontDecode _spriteFontDecode = null;
	
	/// <summary>
	/// Holds the sharemesh flag from the last rebuild, which the setters pass on again.
	/// </summary>
	private bool _shmesh = false;
	/// <summary>
	/// Holds the unscaled size of the text block, as measured by CalcSize.
	/// </summary>
	private float _maxWidth = 0;
	private float _maxHeight = 0;
	/// <summary>
	/// The number of lines, and the character count of the widest line, both used by ReCreateSize.
	/// </summary>
	private int _verticalCount = 0;
	private int _horizontalCount = 0;
	
	public string Text {
		get {
			return text;
		}
		set {
			if (text != value || _me == null)
			{
				text = value;
				ReCreateWithoutMaterial(_shmesh);
			}
		}
	}
	
	public float CharacterSize {
		get {
			return characterSize;
		}
		set {
			if (characterSize != value || _me == null)
			{
				characterSize = value;
				ReCreateWithoutMaterial(_shmesh);
			}
		}
	}
	
	public float LetterSpacing {
		get {
			return letterSpacing;
		}
		set {
			if (letterSpacing != value || _me == null)
			{
				letterSpacing = value;
				ReCreateWithoutMaterial(_shmesh);
			}
		}
	}
	
	public float LineSpacing {
		get {
			return lineSpacing;
		}
		set {
			if (lineSpacing != value || _me == null)
			{
				lineSpacing = value;
				ReCreateWithoutMaterial(_shmesh);
			}
		}
	}
	
	public float TextWidth {
		get {
			return textWidth;
		}
		set {
			// do nothing
		}
	}

	public float TextHeight {
		get {
			return textHeight;
		}
		set {
			// do nothing
		}
	}
	
	public float TextBoundsWidth {
		get {
			return textBoundsWidth;
		}
		set {
			textBoundsWidth = value;
			
			// This rebuilds even when the value is unchanged. ReCreateSize does nothing until
			// CalcSize has run at least once.
			ReCreateSize(_shmesh);
		}
	}
	
	public float TextBoundsHeight {
		get {
			return textBoundsHeight;
		}
		set {
			textBoundsHeight = value;
			
			ReCreateSize(_shmesh);
		}
	}
	
	public float MaxCharacterSize {
		get {
			return maxCharacterSize;
		}
		set {
			maxCharacterSize = value;
			
			ReCreateSize();
		}
	}
	
	public TextAnchor Anchor {
		get {
			return anchor;
		}
		set {
			if (anchor != value || _me == null)
			{
				anchor = value;
				ReCreateWithoutMaterial(_shmesh);
			}
		}
	}
	
	public TextAlignment Alignment {
		get {
			return alignment;
		}
		set {
			if (alignment != value || _me == null)
			{
				alignment = value;
				ReCreateWithoutMaterial(_shmesh);
			}
		}
	}
	
	public Font SpriteFont {
		get {
			return spriteFont;
		}
		set {
			if (spriteFont != value || _me == null)
			{
				spriteFont = value;
				ReCreateWithMaterial(_shmesh);
			}
		}
	}
	
	public Color VertexColor {
		get {
			return vertexColor;
		}
		set {
			if (vertexColor != value || _me == null)
			{
				vertexColor = value;
				SetVertexColor(vertexColor);
			}
		}
	}
	
	public bool RebuildMesh {
		get {
			// The getter always returns false. Any assignment triggers one rebuild and then resets
			// rebuildMesh.
			return false;
		}
		set {
			rebuildMesh = value;
			ReCreateWithoutMaterial(_shmesh);
			rebuildMesh = false;
		}
	}
	
	public void SetVertexColor(Color vertexColor) {
		this.vertexColor = vertexColor;
		// Without a mesh, a full rebuild applies the color. Otherwise only the color array is
		// replaced, and the vertices and UVs are kept.
		if (_me == null)
		{
			ReCreateWithoutMaterial(_shmesh);
		}
		else 
		{
			// set vertexcolors for each character vertex
			Color[] colors = new Color[_me.vertexCount];
			for (int i=0; i<_me.vertexCount; i++)
			{
				colors[i] = this.vertexColor;
			}
			
			_me.colors = colors;
		}
	}
	
	/// <summary>
	/// This parameterless overload always turns mesh sharing off.
	/// </summary>
	public void ReCreateWithMaterial()
	{
		ReCreateWithMaterial(false);
	}
	
	public void ReCreateFast()
	{
		ReCreateWithoutMaterial(_shmesh);
	}
	
	public void ReCreateWithMaterial(bool sharemesh)
	{
		_shmesh = sharemesh;
		if (_spriteFontDecode == null) {
			_spriteFontDecode = SpriteFontDecode.I();
		}
		
		MeshFilter mshFilter = (MeshFilter)gameObject.GetComponent(typeof(MeshFilter));
		if (mshFilter == null)
		{
			mshFilter = (MeshFilter)gameObject.AddComponent(typeof(MeshFilter));
		}
		MeshRenderer mshRenderer = (MeshRenderer)gameObject.GetComponent(typeof(MeshRenderer));
		if (mshRenderer == null)
		{
			mshRenderer = (MeshRenderer)gameObject.AddComponent(typeof(MeshRenderer));
		}
		
		if (spriteFont != null)
		{
			mshRenderer.material = spriteFont.material;
		}
		else
		{
			mshRenderer.material = null;
		}
		
		// On first build the filter's existing mesh is taken over. CreateMesh then destroys it, or
		// swaps it for a table entry when sharing is on.
		if (_me == null)
		{
			_me = mshFilter.sharedMesh;
		}
		CreateMesh();
		// Assigned only after CreateMesh, because CreateMesh may have replaced _me.
		mshFilter.sharedMesh = _me;
	}
	
	public void ReCreateWithoutMaterial(bool sharemesh)
	{
		_shmesh = sharemesh;
		if (_spriteFontDecode == null) {
			_spriteFontDecode = SpriteFontDecode.I();
		}
		
		MeshFilter mshFilter = (MeshFilter)gameObject.GetComponent(typeof(MeshFilter));
		if (mshFilter == null)
		{
			mshFilter = (MeshFilter)gameObject.AddComponent(typeof(MeshFilter));
		}
		MeshRenderer mshRenderer = (MeshRenderer)gameObject.GetComponent(typeof(MeshRenderer));
		if (mshRenderer == null)
		{
			mshRenderer = (MeshRenderer)gameObject.AddComponent(typeof(MeshRenderer));
		}
		
		if (_me == null)
		{
			_me = mshFilter.sharedMesh;
		}
		CreateMesh();
		mshFilter.sharedMesh = _me;
	}
	
	public void ReCreateSize() {
		ReCreateSize(_shmesh);
	}
	
	private void ReCreateSize(bool sharemesh) {
		// Both counts are zero until CalcSize has run, and in that case no rebuild happens at all.
		if (_verticalCount != 0 && _horizontalCount != 0) {
			if (textBoundsHeight != 0 && textBoundsWidth != 0) {
				float _bHeight = textBoundsHeight / gameObject.transform.localScale.y;
				
				// This gives the average glyph width of the widest line in local units, and the
				// characterSize per unit of that width. Scaling the ratio by the average width the
				// bounds allow gives the size that fits horizontally.
				float _smplCharSizeX = (textWidth / gameObject.transform.localScale.x - letterSpacing * (_horizontalCount - 1)) / _horizontalCount;
				float _curSzLtRat = characterSize / _smplCharSizeX;
				float _rawBCharSzX = (textBoundsWidth / gameObject.transform.localScale.x - letterSpacing * (_horizontalCount - 1)) / _horizontalCount;
				float _rawBCharSzY = _rawBCharSzX * _curSzLtRat;
				
				// This is the size that fits vertically, and the smaller of the two sizes wins.
				// For example, take scale 1, textWidth 10 over 5 characters, characterSize 1,
				// bounds 20 by 3, one line and no spacing. Width gives 4 × 0.5 = 2 and height
				// gives 3, so characterSize becomes 2.
				float _charsize = (_bHeight - lineSpacing * (_verticalCount - 1)) / _verticalCount;
				
				float finalCharSize = 0;
				
				if (_charsize > _rawBCharSzY) {
					finalCharSize = _rawBCharSzY;
				} else {
					finalCharSize = _charsize;
				}
				
				if (maxCharacterSize > 0 && finalCharSize > maxCharacterSize) {
					finalCharSize = maxCharacterSize;
				}
				characterSize = finalCharSize;
			}
			// The mesh is rebuilt even when the bounds are zero, and characterSize is then kept as
			// it was.
			ReCreateWithoutMaterial(sharemesh);
		}
	}
	
	/// <summary>
	/// Shifts a line within the widest line's width. For example, a width of 10 with a centered
	/// line of 6 gives a shift of 2.
	/// </summary>
	private float GetAlignOffset(float maxWd, float curWd) {
		float _x = 0;
		switch (alignment) {
		case TextAlignment.Left:
			break;
		case TextAlignment.Center:
			_x = (maxWd - curWd) * 0.5f;
			break;
		case TextAlignment.Right:
			_x = maxWd - curWd;
			break;
		}
		return _x;
	}
	
	/// <summary>
	/// Offsets the whole block from the object's origin. x moves it left by half or all of its
	/// width, and y raises it by half or all of its height so that the middle or the bottom sits at
	/// the origin.
	/// </summary>
	private Vector2 GetAnchorOffset(float maxHg, float maxWd) {
		Vector2 _o = new Vector2(0, 0);
		switch (anchor) {
		case TextAnchor.UpperLeft:
			break;
		case TextAnchor.UpperCenter:
			_o.x -= maxWd * 0.5f;
			break;
		case TextAnchor.UpperRight:
			_o.x -= maxWd;
			break;
		case TextAnchor.MiddleLeft:
			_o.y += maxHg * 0.5f;
			break;
		case TextAnchor.MiddleCenter:
			_o.x -= maxWd * 0.5f;
			_o.y += maxHg * 0.5f;
			break;
		case TextAnchor.MiddleRight:
			_o.x -= maxWd;
			_o.y += maxHg * 0.5f;
			break;
		case TextAnchor.LowerLeft:
			_o.y += maxHg;
			break;
		case TextAnchor.LowerCenter:
			_o.x -= maxWd * 0.5f;
			_o.y += maxHg;
			break;
		case TextAnchor.LowerRight:
			_o.x -= maxWd;
			_o.y += maxHg;
			break;
		}
		return _o;
	}
	
	/// <summary>
	/// Adds up each glyph's width times characterSize plus letterSpacing. The final subtraction
	/// removes the spacing after the last character, so an empty string gives minus letterSpacing.
	/// </summary>
	private float GetStringWidth(string str) {
		float stringWidth = 0;
		float fontWidth;
		FontDict fd = FontDict.I();
		for(int j = 0; j < str.Length; ++j) {
			fontWidth = _spriteFontDecode.GetFontWidth(fd, str[j]) * characterSize;
			stringWidth += fontWidth + letterSpacing;
		}
		stringWidth -= letterSpacing;
		return stringWidth;
	}
	
	private void CreateMesh() {
		// The name encodes the text and every layout setting, so a shared mesh is reused only when
		// all of them match. XmlConvert.EncodeName escapes characters that XML names do not allow.
		string _mshName = XmlConvert.EncodeName("Tx" + text + "_" + characterSize + "_" + letterSpacing + "_" + lineSpacing + "_" + (int)anchor + "_" + (int)alignment);
		
		// With sharing, an existing table mesh is reused as it is and nothing is rebuilt. Without
		// sharing, the old mesh is destroyed first, immediately in the editor.
		if (_shmesh) {
			if (sharedmeshes.Contains(_mshName)) {
				_me = (Mesh)sharedmeshes[_mshName];
			} else {
				_me = null;
			}
		} else if (_me != null) {
			if (Application.isEditor)
			{
				DestroyImmediate(_me);
			}
			else 
			{
				Destroy(_me);
			}
			_me = null;
		}
		
		if (_me == null)
		{
			_me = new Mesh();
			_me.name = _mshName;
			
			if (_shmesh && !sharedmeshes.Contains(_mshName)) {
				sharedmeshes.Add(_mshName, _me);
			}
			
			string _t;
			if (text != null) {
				// Line feeds are dropped only for counting quads, and each remaining character
				// gets six vertices.
				_t = text.Replace("" + Convert.ToChar(10), "");
			} else {
				_t = "";
			}
			
			// For example, "ab\ncd" leaves 4 characters, giving 8 triangles and 24 vertices.
			// triangles[i] = i because no vertex is shared.
			int _vertcount = _t.Length * 2;
			int _trivertscount = _vertcount * 3;
			
			Vector3[] vertices = new Vector3[ _trivertscount ];
			Color[] colors = new Color[ _trivertscount ];
			Vector3[] normals = new Vector3[ _trivertscount ];
			Vector2[] uvmap = new Vector2[ _trivertscount ];
			int[] triangles = new int[ _trivertscount ];
			
			for ( int i = 0; i < _trivertscount; ++i ) {
				triangles[i] = i;
				normals[i] = -Vector3.forward;
			}
			
			string[] _rows = CalcSize();
			
			int _trivertdx = 0;
			int _trileng;
			
			// _rstY is the negated top edge of the current line and grows by characterSize plus
			// lineSpacing per row.
			Vector2 _anchr = GetAnchorOffset(_maxHeight, _maxWidth);
			float _rstY = -_anchr.y;
			
			float _x, _strWidth;
			string _rstr;
			float fontWidth;
			
			Vector3 _tvert1;
			Vector3 _tvert2;
			Vector3 _tvert3;
			Vector3 _tvert4;
			
			Vector2 _trivertsX;
			Vector2 _trivertsY;
			Vector2 _trivertsW;
			Vector2 _trivertsZ;
			
			Rect _fontUV;
			
			FontDict fd = FontDict.I();
			
			// When the FontDict entry CorrY is "true", each quad is half as tall and its top is
			// lowered by a quarter of characterSize.
			string corrYStr = (string)fd.Get("CorrY");
			bool _corrY = false;
			if (corrYStr != null) _corrY = corrYStr.ToLower() == "true";
			
			for (int j = 0; j < _verticalCount; ++j) {
				
				_rstr = _rows[j];
				_trileng = _rstr.Length;
				
				_anchr = GetAnchorOffset(_maxHeight, _maxWidth);
				
				_strWidth =  GetStringWidth(_rstr);
				// Each line starts at the anchor shift plus its own alignment shift.
				_x = _anchr.x + GetAlignOffset(_maxWidth, _strWidth);
				
				for (int i = 0; i < _trileng; ++i ) {
					fontWidth = _spriteFontDecode.GetFontWidth(fd, _rstr[i]) * characterSize;
					
					if (_corrY) {
						_anchr = new Vector2(_x, -_rstY - characterSize * 0.25f);
						_tvert1 = new Vector3(_anchr.x, _anchr.y - characterSize*0.5f, 0);
						_tvert2 = new Vector3(_anchr.x + fontWidth, _anchr.y - characterSize*0.5f, 0);
					} else {
						_anchr = new Vector2(_x, -_rstY);
						_tvert1 = new Vector3(_anchr.x, _anchr.y - characterSize, 0);
						_tvert2 = new Vector3(_anchr.x + fontWidth, _anchr.y - characterSize, 0);
					}
					
					
					_tvert3 = new Vector3(_anchr.x, _anchr.y, 0);
					_tvert4 = new Vector3(_anchr.x + fontWidth, _anchr.y, 0);
					
					// Each quad is two triangles with corners in this order: bottom-left,
					// top-left, top-right, then top-right, bottom-right, bottom-left. The UVs
					// below follow the same corner order.
					vertices[_trivertdx + 0] = _tvert1;
					vertices[_trivertdx + 1] = _tvert3;
					vertices[_trivertdx + 2] = _tvert4;
					vertices[_trivertdx + 3] = _tvert4;
					vertices[_trivertdx + 4] = _tvert2;
					vertices[_trivertdx + 5] = _tvert1;
					
					colors[_trivertdx + 0] = vertexColor;
					colors[_trivertdx + 1] = vertexColor;
					colors[_trivertdx + 2] = vertexColor;
					colors[_trivertdx + 3] = vertexColor;
					colors[_trivertdx + 4] = vertexColor;
					colors[_trivertdx + 5] = vertexColor;
					
					// The sprite's UV rect maps xMin/yMin to the bottom-left corner and xMax/yMax
					// to the top-right.
					_fontUV = _spriteFontDecode.GetSpriteUV(fd, _rstr[i]);
					
					_trivertsX = new Vector2(_fontUV.xMin, _fontUV.yMin);
					_trivertsY = new Vector2(_fontUV.xMax, _fontUV.yMin);
					_trivertsZ = new Vector2(_fontUV.xMin, _fontUV.yMax);
					_trivertsW = new Vector2(_fontUV.xMax, _fontUV.yMax);
					
					uvmap[_trivertdx + 0] = _trivertsX;
					uvmap[_trivertdx + 1] = _trivertsZ;
					uvmap[_trivertdx + 2] = _trivertsW;
					uvmap[_trivertdx + 3] = _trivertsW;
					uvmap[_trivertdx + 4] = _trivertsY;
					uvmap[_trivertdx + 5] = _trivertsX;
					
					_trivertdx += 6;
					
					// Advances by the glyph width plus letterSpacing, the same measure
					// GetStringWidth uses.
					_x = _x + fontWidth + letterSpacing;
				}
				_rstY = _rstY + characterSize + lineSpacing;
			}
			
			_me.vertices = vertices;
			_me.normals = normals;
			_me.uv = uvmap;
			_me.triangles = triangles;
			_me.colors = colors;
		}
	}
	
	private string[] CalcSize() {
		// Carriage returns are stripped from the text field itself, and then the text is split on
		// line feeds. An empty string still yields one line.
		text = text.Replace("" + Convert.ToChar(13), "");
		string[] _rows = text.Split(Convert.ToChar(10));
		
		_verticalCount = _rows.Length;
		// This is the height of n lines with n-1 gaps between them. For example, 3 lines at size 1
		// with spacing 0.5 give 4.
		_maxHeight = _verticalCount * (characterSize + lineSpacing) - lineSpacing;
		textHeight = _maxHeight*gameObject.transform.localScale.y;
		
		_maxWidth = 0;
		float _tw;
		for (int j = 0; j < _verticalCount; j++) {
			_tw = GetStringWidth(_rows[j]);
			if (_tw > _maxWidth) {
				_maxWidth = _tw;
				// Only the widest line's character count is kept, for the average glyph width that
				// ReCreateSize computes.
				_horizontalCount = _rows[j].Length;
			}
		}
		textWidth = _maxWidth*gameObject.transform.localScale.x;
		
		return _rows;
	}
	
}

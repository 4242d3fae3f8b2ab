/*
 * Keeps an INI file in memory as three index-aligned lists: the section names, and for each
 * section a list of keys and a matching list of values, with comment lines stored as keys that
 * have empty values. ReadFile parses the file into these lists, the getters and setters read and
 * change them, and WriteFile writes them back; changes made through SetValue or SetValueSection
 * reach disk only when WriteFile is called. Section and key lookups ignore case, and the first
 * occurrence of a duplicate wins. The value, section and key accessors load the file lazily on
 * first use, and a failed load is not retried until ReadFile is called or FilePath changes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace CommonLib;

/// <summary>
/// INIファイルを操作するためのクラス
/// </summary>
public class IniFileAccess {

    private bool _fRead;        //読込済み判定用
    /// <summary>
    /// Set as soon as ReadFile runs, even when it fails, so the lazy checks in the accessors
    /// (!_fReadTry &amp;&amp; !_fRead) call ReadFile at most once per path.
    /// </summary>
    private bool _fReadTry;
    private string _path;       //操作するINIファイルのパス
    /// <summary>
    /// Index i of _sec pairs with _key[i] and _val[i], and within a section _key[i][j] pairs with
    /// _val[i][j]; every change must keep the three lists aligned. _sec is readonly and is cleared
    /// in place, while _key and _val are replaced with new lists.
    /// </summary>
    private readonly List<string> _sec; //セクション名のリスト
    private List<List<string>> _key;    //キー名のリスト
    private List<List<string>> _val;    //キー設定値のリスト

    /// <summary>
    /// IniFileAccess()の新しいインスタンスを初期化
    /// </summary>
    public IniFileAccess() {
        // With no path, the first accessor's ReadFile finds no file, so the instance starts empty
        // and can be filled with SetValue; WriteFile still needs FilePath to be set.
        _fRead = false;
        _fReadTry = false;
        _path = "";
        _sec = new List<string>();
        _key = new List<List<string>>();
        _val = new List<List<string>>();
    }

    /// <summary>
    /// IniFileAccess()の新しいインスタンスを初期化
    /// </summary>
    /// <param name="path">INIファイルのパス</param>
    public IniFileAccess(string path) {
        _fRead = false;
        _fReadTry = false;
        _path = path;
        _sec = new List<string>();
        _key = new List<List<string>>();
        _val = new List<List<string>>();

        //ファイルが実在する場合は読み込む
        if (File.Exists(_path)) {
            // This sets _fReadTry, so later accessors do not read the file again even if this read
            // failed.
            ReadFile();
        }
    }

    /// <summary>
    /// INIファイルのパスを取得・設定する。新しいパスのファイルが実在する場合は読み込む
    /// </summary>
    /// <value>INIファイルのパス</value>
    public string FilePath {
        get {
            return _path;
        }
        set {
            // A null value is ignored, and so is the same path (compared case-sensitively), which
            // keeps any unsaved changes.
            if (value is not null) {
                if (_path != value) {
                    //新たにパスが設定された場合、ファイルの読込み済みフラグをリセットするとともに、
                    //既存のセクションデータを捨てる
                    _fRead = false;
                    _fReadTry = false;
                    _path = value;
                    // If the new file does not exist, the old lists stay in memory until the next
                    // accessor's ReadFile clears them; WriteFile called before that writes the old
                    // sections to the new path.
                    if (File.Exists(_path)) {
                        ReadFile();
                    }
                }
            }
        }
    }

    /// <summary>
    /// セクションのインデックスを取得
    /// </summary>
    /// <param name="sec"></param>
    /// <returns></returns>
    private int GetSectionIndex(string sec) {
        try {
            // Linear, case-insensitive search that returns the first match; ReadFile, SetValue and
            // SetValueSection never add a second section whose name differs only in case.
            for (int i = 0; i < _sec.Count; i++) {
                if (string.Compare(_sec[i], sec, true) == 0) {
                    return i;
                }
            }
        }
        catch {
            ;
        }
        return -1;
    }

    private int GetKeyIndex(int sidx, string key) {
        // A negative section index from GetSectionIndex yields -1, so callers can chain the two
        // lookups. Comment lines are stored as keys, so a key equal to a comment line's text would
        // match it.
        if (sidx < 0) {
            return -1;
        }

        try {
            for (int i = 0; i < _key[sidx].Count; i++) {
                if (string.Compare(_key[sidx][i], key, true) == 0) {
                    return i;
                }
            }
        }
        catch {
            ;
        }
        return -1;
    }

    /// <summary>
    /// キーと値に分離
    /// </summary>
    /// <param name="dat">元の文字列</param>
    /// <param name="key">セット値が左辺と等号にあった場合はその文字列</param>
    /// <param name="val">右辺にあたる文字列</param>
    /// <returns>false:分解不能,true:分解できた</returns>
    private static bool DivideKeyValue(string dat, out string key, out string val) {
        key = "";
        val = "";
        // Null or empty lines cannot be split; ReadFile and SetValueSection drop them.
        if (string.IsNullOrEmpty(dat)) {
            return false;
        }
        // A line starting with ';' or '#' is kept whole as the key with an empty value, even if it
        // contains '='.
        if (dat.StartsWith(';') || dat.StartsWith('#')) {
            key = dat;  //コメント部
            val = "";
            return true;
        }

        // Splits at the first '=' only, so "a=b=c" gives key "a" and value "b=c"; nothing is
        // trimmed, so "a = b" gives key "a " and value " b".
        int i = dat.IndexOf('=');
        // A line with no '=' is not a key/value line, and the callers drop it.
        if (i < 0) {
            return false;
        }
        // "=x" gives an empty key and value "x", and "=" gives both empty.
        if (i == 0) {
            key = "";
            if (dat.Length == 1) {
                val = "";
            }
            else {
                val = dat[1..];
            }
        }
        else if (i == (dat.Length - 1)) {
            if (dat.Length == 1) {
                key = "";
            }
            else {
                // "key=" gives key "key" and an empty value.
                key = dat[..i];
            }
            val = "";
        }
        else {
            key = dat[..i];
            val = dat[(i + 1)..];
        }
        return true;
    }

    /// <summary>
    /// ファイルからセクション構築
    /// </summary>
    /// <returns>false:読込不可,true:読込成功</returns>
    public bool ReadFile() {
        // Set before anything can fail, so even a missing or unreadable file counts as tried and
        // the lazy checks in the accessors do not retry.
        _fReadTry = true;
        try {
            _fRead = false;

            // Data is cleared before the existence check, so a missing file leaves the instance
            // empty.
            _sec.Clear();
            _key = new List<List<string>>();
            _val = new List<List<string>>();

            if (!File.Exists(FilePath)) {
                return false;
            }

            string[] lines = File.ReadAllLines(FilePath);
            int sidx = -1;
            for (int i = 0; i < lines.Length; i++) {
                // A header must start with '[', end with ']' and have a non-empty name, so "[]" is
                // handled as an ordinary line and dropped for having no '='; a leading space also
                // keeps a line from counting as a header.
                if (lines[i].StartsWith('[') && lines[i].EndsWith(']') && (lines[i].Length > 2)) {
                    string secname = lines[i][1..^1];
                    sidx = -1;
                    int j;
                    for (j = 0; j < _sec.Count; j++) {
                        if (string.Compare(_sec[j], secname, true) == 0) {
                            break;
                        }
                    }
                    // j ends at the index of an existing section with the same name ignoring case,
                    // or at _sec.Count when there is none, so a repeated header adds its keys to
                    // the first section of that name.
                    sidx = j;
                    if (sidx == _sec.Count) {
                        _sec.Add(secname);
                        _key.Add(new List<string>());
                        _val.Add(new List<string>());
                    }
                }
                else {
                    string k, v;
                    // Lines before the first header (sidx -1) are ignored.
                    if (sidx >= 0) {
                        if (DivideKeyValue(lines[i], out k, out v)) {
                            if (k.StartsWith(';') || k.StartsWith('#')) {
                                //キーがセミコロン(;),ハッシュ(#)の場合はコメントなので無条件に取り込む
                                _key[sidx].Add(k);
                                _val[sidx].Add(v);
                            }
                            else {
                                int j;
                                // Case-insensitive duplicate check: the first occurrence of a key
                                // wins and later ones are dropped, e.g. "a=1" followed by "A=2"
                                // keeps a=1.
                                for (j = 0; j < _key[sidx].Count; j++) {
                                    if (string.Compare(_key[sidx][j], k, true) == 0) {
                                        break;
                                    }
                                }
                                if (j == _key[sidx].Count) {
                                    //既存のキーでは無い場合に格納
                                    _key[sidx].Add(k);
                                    _val[sidx].Add(v);
                                }
                            }
                        }
                    }
                }
            }
        }
        catch {
            // Any exception leaves the instance empty with _fRead false, while _fReadTry stays
            // true.
            _sec.Clear();
            _key = new List<List<string>>();
            _val = new List<List<string>>();
            return false;
        }
        _fRead = true;
        _fReadTry = true;
        return true;
    }

    /// <summary>
    /// ファイルへ書出し
    /// </summary>
    /// <returns>false:書出し不可;true:書出し成功</returns>
    public bool WriteFile() {
        if (string.IsNullOrEmpty(FilePath)) {
            return false;
        }
        // Nothing is written when there are no sections, so an existing file is left as it was.
        if (_sec.Count < 1) {
            return false;
        }

        int i, j;
        var data = new StringBuilder();
        for (i = 0; i < _sec.Count; i++) {
            // A blank line separates sections; blank lines, lines before the first header, lines
            // without '=' and duplicate keys from the read file are not reproduced.
            if (i > 0) {
                data.AppendLine("");
            }
            data.AppendLine("[" + _sec[i] + "]");
            for (j = 0; j < _key[i].Count; j++) {
                if (_key[i][j].StartsWith(';') || _key[i][j].StartsWith('#')) {
                    data.AppendLine(_key[i][j]);    //コメント
                }
                else {
                    // A null value, which the string SetValue can store, concatenates as empty and
                    // is written as "key=".
                    data.AppendLine(_key[i][j] + "=" + _val[i][j]);
                }
            }
        }
        try {
            // Replaces the whole file; a failure here returns false and leaves the in-memory data
            // unchanged.
            File.WriteAllText(FilePath, data.ToString());
            return true;
        }
        catch {
            return false;
        }
    }

    /// <summary>
    /// セクションとキーの指定から値をInt型で取得
    /// </summary>
    /// <param name="sec">セクション名</param>
    /// <param name="key">キー名</param>
    /// <param name="def">取得失敗だった場合に返すデフォルト値</param>
    /// <returns></returns>
    public int GetValueInt(string sec, string key, int def) {
        // Lazy load on first use; if it fails, def is returned without a lookup.
        if (!_fReadTry && !_fRead) {
            if (!ReadFile()) {
                return def;
            }
        }

        try {
            int secidx = GetSectionIndex(sec);
            if (secidx < 0) {
                return def;
            }

            int keyidx = GetKeyIndex(secidx, key);
            if (keyidx < 0) {
                return def;
            }

            // int.TryParse with default settings accepts a sign and surrounding whitespace, so "
            // 42" gives 42, while text such as "0x10" or "1.5" returns def.
            if (int.TryParse(_val[secidx][keyidx], out int res)) {
                return res;
            }
            return def;
        }
        catch {
            return def;
        }
    }

    /// <summary>
    /// セクションとキーの指定から値をUInt型で取得
    /// </summary>
    /// <param name="sec">セクション名</param>
    /// <param name="key">キー名</param>
    /// <param name="def">取得失敗だった場合に返すデフォルト値</param>
    /// <returns></returns>
    public uint GetValueInt(string sec, string key, uint def) {
        if (!_fReadTry && !_fRead) {
            if (!ReadFile()) {
                return def;
            }
        }

        try {
            int secidx = GetSectionIndex(sec);
            if (secidx < 0) {
                return def;
            }

            int keyidx = GetKeyIndex(secidx, key);
            if (keyidx < 0) {
                return def;
            }

            // Negative or out-of-range text such as "-1" returns def.
            if (uint.TryParse(_val[secidx][keyidx], out uint res)) {
                return res;
            }
            return def;
        }
        catch {
            return def;
        }
    }

    /// <summary>
    /// セクションとキーの指定から値をString型で取得
    /// </summary>
    /// <param name="sec">セクション名</param>
    /// <param name="key">キー名</param>
    /// <param name="def">取得失敗だった場合に返すデフォルト値</param>
    /// <returns></returns>
    public string GetValueString(string sec, string key, string def) {
        if (!_fReadTry && !_fRead) {
            if (!ReadFile()) {
                return def;
            }
        }

        try {
            int secidx = GetSectionIndex(sec);
            if (secidx < 0) {
                return def;
            }

            int keyidx = GetKeyIndex(secidx, key);
            if (keyidx < 0) {
                return def;
            }

            // Returns the stored text as it is, so "key=" yields an empty string, not def; def is
            // returned only when the section or key is missing.
            return _val[secidx][keyidx];
        }
        catch {
            return (def);
        }
    }

    /// <summary>
    /// セクションの指定から値をInt型で設定
    /// </summary>
    /// <param name="sec">セクション名</param>
    /// <param name="key">キー名</param>
    /// <param name="val">設定値</param>
    /// <returns></returns>
    public bool SetValue(string sec, string key, int val) {
        if (!_fReadTry && !_fRead) {
            // The result is ignored so that a missing file still lets values be set into an empty
            // instance.
            ReadFile();
        }

        try {
            int secidx = GetSectionIndex(sec);
            int keyidx;
            // A missing section is appended at the end with empty key and value lists, so
            // WriteFile writes it last.
            if (secidx < 0) {
                keyidx = -1;
                _sec.Add(sec);
                secidx = _sec.Count - 1;
                _key.Add(new List<string>());
                _val.Add(new List<string>());
            }
            else {
                keyidx = GetKeyIndex(secidx, key);
            }

            // New keys go to the end of the section; an existing key (matched ignoring case) keeps
            // its position and original spelling, and only its value changes.
            if (keyidx < 0) {
                _key[secidx].Add(key);
                // ToString formats with the current culture.
                _val[secidx].Add(val.ToString());
            }
            else {
                _val[secidx][keyidx] = val.ToString();
            }
            return true;
        }
        catch {
            return false;
        }
    }

    /// <summary>
    /// セクションの指定から値をUInt型で設定
    /// </summary>
    /// <param name="sec">セクション名</param>
    /// <param name="key">キー名</param>
    /// <param name="val">設定値</param>
    /// <returns></returns>
    public bool SetValue(string sec, string key, uint val) {
        if (!_fReadTry && !_fRead) {
            // Same flow as in the int overload; a failed read does not block setting the value.
            ReadFile();
        }

        try {
            int secidx = GetSectionIndex(sec);
            int keyidx;
            if (secidx < 0) {
                keyidx = -1;
                _sec.Add(sec);
                secidx = _sec.Count - 1;
                _key.Add(new List<string>());
                _val.Add(new List<string>());
            }
            else {
                keyidx = GetKeyIndex(secidx, key);
            }

            if (keyidx < 0) {
                _key[secidx].Add(key);
                _val[secidx].Add(val.ToString());
            }
            else {
                _val[secidx][keyidx] = val.ToString();
            }
            return true;
        }
        catch {
            return false;
        }
    }

    /// <summary>
    /// セクションの指定から値をString型で設定
    /// </summary>
    /// <param name="sec">セクション名</param>
    /// <param name="key">キー名</param>
    /// <param name="val">設定値</param>
    /// <returns></returns>
    public bool SetValue(string sec, string key, string val) {
        if (!_fReadTry && !_fRead) {
            ReadFile();
        }

        try {
            int secidx = GetSectionIndex(sec);
            int keyidx;
            if (secidx < 0) {
                keyidx = -1;
                _sec.Add(sec);
                secidx = _sec.Count - 1;
                _key.Add(new List<string>());
                _val.Add(new List<string>());
            }
            else {
                keyidx = GetKeyIndex(secidx, key);
            }

            if (keyidx < 0) {
                _key[secidx].Add(key);
                // val is stored as given, null included.
                _val[secidx].Add(val);
            }
            else {
                _val[secidx][keyidx] = val;
            }
            return true;
        }
        catch {
            return false;
        }
    }

    /// <summary>
    /// 指定したセクション内のデータを"キー=値"形式で返す
    /// </summary>
    /// <param name="sec"></param>
    /// <returns></returns>
    public string[] GetValueSection(string sec) {

        if (!_fReadTry && !_fRead) {
            ReadFile();
        }

        int secidx = GetSectionIndex(sec);
        if (secidx < 0) {
            return null;
        }

        // A section with no entries returns null just like a missing section, so callers cannot
        // tell the two apart.
        if (_key[secidx].Count < 1) {
            return null;
        }

        try {
            var dat = new List<string>();
            for (int i = 0; i < _key[secidx].Count; i++) {
                // Comment entries come back as their original text and the others as "key=value",
                // the same form SetValueSection accepts, so the output can be passed back to it.
                if (_key[secidx][i].StartsWith(';') || _key[secidx][i].StartsWith('#')) {
                    dat.Add(_key[secidx][i]);   //コメントはそのまま
                }
                else {
                    dat.Add(_key[secidx][i] + "=" + _val[secidx][i]);
                }
            }
            return dat.ToArray();
        }
        catch {
            return null;
        }
    }

    /// <summary>
    /// 指定したセクション内に指定したデータを書き込み
    /// </summary>
    /// <param name="sec">セクション名</param>
    /// <param name="dat">データ"キー=値"</param>
    /// <returns></returns>
    public bool SetValueSection(string sec, string[] dat) {
        // A null or empty array returns false before any data is loaded or changed.
        if (dat is null) {
            return false;
        }
        if (dat.Length < 1) {
            return false;
        }

        if (!_fReadTry && !_fRead) {
            ReadFile();
        }

        int secidx = GetSectionIndex(sec);
        if (secidx < 0) {
            _sec.Add(sec);
            secidx = _sec.Count - 1;
            _key.Add(new List<string>());
            _val.Add(new List<string>());
        }

        // The section's existing entries are discarded, so dat replaces the section rather than
        // adding to it.
        _key[secidx].Clear();
        _val[secidx].Clear();

        for (int i = 0; i < dat.Length; i++) {
            int j;
            // Each line is split by DivideKeyValue, so lines without '=' are dropped, and
            // duplicate keys keep the first occurrence as in ReadFile.
            if (DivideKeyValue(dat[i], out string k, out string v)) {
                if (k.StartsWith(';') || k.StartsWith('#')) {
                    //キーがセミコロン(;),ハッシュ(#)の場合はコメントなので無条件に取り込む
                    _key[secidx].Add(k);
                    _val[secidx].Add(v);
                }
                else {
                    for (j = 0; j < _key[secidx].Count; j++) {
                        if (string.Compare(_key[secidx][j], k, true) == 0) {
                            break;
                        }
                    }
                    if (j == _key[secidx].Count) {
                        //既存のキーでは無い場合に格納
                        _key[secidx].Add(k);
                        _val[secidx].Add(v);
                    }
                }
            }
        }
        // False when no line was usable; the section has then been created or emptied and stays in
        // place with no keys.
        return _key[secidx].Count > 0;
    }

    /// <summary>
    /// 読み込んだINIファイル内のセクション名を取得
    /// </summary>
    /// <returns></returns>
    public string[] GetSectionNames() {

        if (!_fReadTry && !_fRead) {
            ReadFile();
        }

        // Returns null rather than an empty array when no sections are loaded; otherwise the array
        // is a copy in file order.
        if (_sec.Count < 1) {
            return null;
        }

        return _sec.ToArray();
    }

    /// <summary>
    /// 指定したセクション内のキー名を取得
    /// </summary>
    /// <param name="sec">セクション名</param>
    /// <returns></returns>
    public string[] GetKeyNames(string sec) {

        if (!_fReadTry && !_fRead) {
            ReadFile();
        }

        int secidx = GetSectionIndex(sec);
        if (secidx < 0) {
            return null;
        }

        // Comment lines are included among the key names as their full text.
        if (_key[secidx].Count < 1) {
            return null;
        }

        return _key[secidx].ToArray();
    }

}

using System;
using System.Runtime.CompilerServices;

namespace Engine.Scripting2.Parsing {

    /// <summary>
    /// An immutable cursor that iterates over a string and allows extraction of slices from the string.
    /// </summary>
    internal readonly struct CharStream {

        /// <summary>
        /// Every advance builds a new struct over the same string. Only the lazy flag is stored,
        /// and Options is rebuilt from it.
        /// </summary>
        readonly string _source;
        readonly int    _offset;
        readonly bool   _isLazy;

        public static CharStream FromSource(string source) => new CharStream(source, 0);
        public static CharStream FromSource(string source, ParseOptions options) => new CharStream(source, 0, options);

        public CharStream(string source, int offset) {
            _source = source;
            _offset = offset;
            _isLazy = false;
        }

        public CharStream(string source, int offset, ParseOptions options) {
            _source = source;
            _offset = offset;
            // A null options value gives eager parsing.
            _isLazy = options?.IsLazy ?? false;
        }

        /// <summary>
        /// Lets Skip carry the flag forward without needing a ParseOptions instance.
        /// </summary>
        CharStream(string source, int offset, bool isLazy) {
            _source = source;
            _offset = offset;
            _isLazy = isLazy;
        }

        ///<summary>
        /// <see cref="ParseOptions.Eager"/> or <see cref="ParseOptions.Lazy"/> depending on how the stream was created
        ///</summary>
        public ParseOptions Options => _isLazy ? ParseOptions.Lazy : ParseOptions.Eager;

        // -----------------------------------------------------------------
        // Span API — simple, non-offset-aware forms used internally.
        // -----------------------------------------------------------------

        /// <summary>
        /// Returns the specified number of characters starting from the current offset.
        /// </summary>
        public ReadOnlySpan<char> Slice(int length) =>
            _source.AsSpan(_offset, ClampLength(_offset, length, _source.Length));

        /// <summary>
        /// Returns the whole source as a span, ignoring the cursor.
        /// </summary>
        public ReadOnlySpan<char> AsFullSpan() => _source.AsSpan();

        /// <summary>
        /// Returns the specified number of characters starting from the given absolute offset.
        /// </summary>
        public ReadOnlySpan<char> SliceAt(int offset, int length) {
            // AsSpan throws when the start is past the end. Here an offset at or beyond the end
            // yields an empty span instead.
            if (offset >= _source.Length)
                return ReadOnlySpan<char>.Empty;

            return _source.AsSpan(offset, ClampLength(offset, length, _source.Length));
        }

        /// <summary>
        /// Returns remaining characters from current offset as a span.
        /// </summary>
        public ReadOnlySpan<char> AsSpan() =>
            _offset < _source.Length
                ? _source.AsSpan(_offset, _source.Length - _offset)
                : ReadOnlySpan<char>.Empty;

        /// <summary>
        /// Returns a new <see cref="CharStream"/> positioned at the start of the next line.
        /// The current offset is advanced past the next newline (if any).
        /// </summary>
        public CharStream SkipToNextLine() {
            var consumed = 0;
            while (Peek(consumed) != '\n' && Peek(consumed) != '\r' && !IsEof(consumed)) consumed++;
            // A "\r\n" pair counts as one break. For "ab\r\nc" at 0, consumed reaches 3 and
            // Skip(4) lands on 'c'. A lone '\r' or '\n' is skipped by itself.
            if (Peek(consumed) == '\r' && Peek(consumed + 1) == '\n') consumed++;
            // With no newline left, this moves one past the end, and Eof stays true.
            return Skip(consumed + 1);
        }

        // -----------------------------------------------------------------
        // Offset-aware API for position tracking
        // -----------------------------------------------------------------

        /// <summary>
        /// Returns the current offset into the source.
        /// </summary>
        public int Offset => _offset;

        /// <summary>
        /// Returns a <see cref="SourceTextSlice"/> spanning from the current offset
        /// with the specified length. The slice preserves the absolute offset into the
        /// original source and the full source reference.
        /// </summary>
        public SourceTextSlice ExtractSlice(int length) {
            // An offset at or past the end gives a zero-length slice rather than an exception.
            var clampedLength = ClampLength(_offset, length, _source.Length);
            return new SourceTextSlice(_source, _offset, clampedLength);
        }

        /// <summary>
        /// Returns a <see cref="SourceTextSlice"/> spanning from the given offset
        /// with the specified length. The slice preserves the absolute offset into the
        /// original source and the full source reference.
        /// </summary>
        public SourceTextSlice ExtractSlice(int offset, int length) {
            var clampedLength = ClampLength(offset, length, _source.Length);
            return new SourceTextSlice(_source, offset, clampedLength);
        }

        /// <summary>
        /// Returns a <see cref="Located{T}"/> wrapping a string extracted from the
        /// current offset with the specified length. Carries the absolute source offset
        /// and length for downstream error reporting.
        /// </summary>
        public Located<string> Extract(int length) =>
            new Located<string>(
                start: _offset,
                length: length,
                item: Options.Intern(Slice(length))
            );

        /// <summary>
        /// Returns a <see cref="Located{T}"/> wrapping a string extracted from the
        /// given offset with the specified length. Carries the absolute source offset
        /// and length for downstream error reporting.
        /// </summary>
        public Located<string> Extract(int offset, int length) =>
            new Located<string>(
                start: offset,
                length: length,
                item: Options.Intern(SliceAt(offset, length))
            );

        // -----------------------------------------------------------------
        // Cursor advancement
        // -----------------------------------------------------------------

        /// <summary>
        /// Returns a new <see cref="CharStream"/> with the cursor advanced by the specified
        /// number of characters.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public CharStream Skip(int count) => new CharStream(_source, _offset + count, _isLazy);

        // -----------------------------------------------------------------
        // State queries
        // -----------------------------------------------------------------

        /// <summary>
        /// Returns <c>true</c> when the cursor is beyond the end of the source.
        /// </summary>
        public bool Eof => _offset >= _source.Length;

        /// <summary>
        /// Returns <c>true</c> when the cursor plus the given relative offset 
        /// is at or beyond the end of the source.
        /// </summary>
        public bool IsEof(int offset) => _offset + offset >= _source.Length;

        // -----------------------------------------------------------------
        // Character access
        // -----------------------------------------------------------------

        /// <summary>
        /// Returns the character at the current cursor position, or <c>'\0'</c>
        /// if at or beyond the end of the source.
        /// </summary>
        public char Head => _offset >= _source.Length ? '\0' : _source[_offset];

        /// <summary>
        /// Returns a <see cref="Located{T}"/> wrapping the character at the current
        /// cursor position with a length of 1. Carries the absolute source offset.
        /// </summary>
        public Located<char> LocatedHead =>
            new Located<char>(start: _offset, length: 1, item: Head);

        /// <summary>
        /// Returns the character at the given relative offset from the current
        /// cursor position, or <c>'\0'</c> if that position is at or beyond the
        /// end of the source.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public char Peek(int ahead) {
            // '\0' is the end sentinel, so a NUL character in the source reads the same as end of
            // input. A negative ahead reads backwards, as BacktrackWhile uses it.
            var offset = _offset + ahead;
            return offset >= _source.Length ? '\0' : _source[offset];
        }

        // -----------------------------------------------------------------
        // Batch advancement
        // -----------------------------------------------------------------

        /// <summary>
        /// Returns a new <see cref="CharStream"/> advanced past all consecutive 
        /// characters starting from the current cursor position that satisfy 
        /// the given predicate.
        /// </summary>
        public CharStream SkipWhile(Func<char, bool> predicate) {
            var offset = 0;
            while (predicate(Peek(offset)) && _offset + offset <= _source.Length) offset++;
            return Skip(offset);
        }

        /// <summary>
        /// Returns a new <see cref="CharStream"/> with the cursor moved backwards
        /// past all consecutive characters immediately preceding the current
        /// cursor position that satisfy the given predicate.
        /// </summary>
        public CharStream BacktrackWhile(Func<char, bool> predicate) {
            var offset = 0;
            while (predicate(Peek(offset)) && _offset + offset > 0) offset--;
            return Skip(offset);
        }

        // -----------------------------------------------------------------
        // Private helpers
        // -----------------------------------------------------------------

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        static int ClampLength(int offset, int requestedLength, int sourceLength) {
            // A zero or negative request, or an offset at or past the end, yields zero length.
            if (requestedLength <= 0 || offset >= sourceLength)
                return 0;

            // Source length 10, offset 7, request 5: remaining is 3, so 3 is returned.
            var remainingLength = sourceLength - offset;
            return requestedLength > remainingLength ? remainingLength : requestedLength;
        }
    }
}

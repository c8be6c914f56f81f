/*
 * Returns protected text strings by integer id and loads assemblies that are carried as manifest
 * resources. StringDecryptor.Decrypt checks a small hash cache first; if the id is not there,
 * Decode opens a payload resource, derives a key from a seed, call-stack checks, gathered entropy
 * and a stepped sequence, and then decodes the record at an offset worked out from the id. Records
 * can redirect to another id, and can be XOR-decoded, mixed with the public key token,
 * decompressed and read as ASCII or UTF-16. EmbeddedAssemblyResolver hooks
 * AppDomain.AssemblyResolve and serves assemblies from resources, inflating Deflate-compressed
 * ones and remembering names that failed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;

static partial class Sequences
{
    internal sealed partial class Cursor : SequenceBase<int>, IIdentified, IGenerator<int>, ISeedable, IStepper
    {
        int state;
        int current;
        int threadId;
        int seedCopy;
        public int Seed;

        [DebuggerHidden]
        public Cursor(int state)
        {
            this.state = state;
            threadId = Thread.CurrentThread.ManagedThreadId;
        }
    }
}

/// <summary>
/// AssemblyResolve handler that looks for an already loaded assembly first, then for an embedded
/// resource, and remembers names it could not resolve.
/// </summary>
static class EmbeddedAssemblyResolver
{
    static object syncRoot;
    /// <summary>
    /// Names that resolved to nothing. A later request for any of them returns null at once,
    /// without scanning loaded assemblies or resources again.
    /// </summary>
    static Dictionary<string, bool> failedNames;
    /// <summary>
    /// Maps a lookup key (lowercase simple name, with a culture prefix for satellite assemblies) to
    /// the manifest resource name that holds the assembly image.
    /// </summary>
    static Dictionary<string, string> assemblyResources;
    static Dictionary<string, string> symbolResources;
    /// <summary>
    /// Set to 1 by the first InstallResolver call. It is changed only through Interlocked.Exchange.
    /// </summary>
    static int installed;

    static EmbeddedAssemblyResolver()
    {
        syncRoot = new object();
        failedNames = new Dictionary<string, bool>();
        assemblyResources = new Dictionary<string, string>();
        symbolResources = new Dictionary<string, string>();
        // Nine name and resource pairs are registered once, when the type initializes. A duplicate
        // key here would make Add throw and the type initializer fail.
        assemblyResources.Add(
            StringDecryptor.Decrypt(-1915415212),
            StringDecryptor.Decrypt(-1915415226));
        assemblyResources.Add(
            StringDecryptor.Decrypt(-1915415185),
            StringDecryptor.Decrypt(-1915415267));
        assemblyResources.Add(
            StringDecryptor.Decrypt(-1915415262),
            StringDecryptor.Decrypt(-1915415088));
        assemblyResources.Add(
            StringDecryptor.Decrypt(-1915415051),
            StringDecryptor.Decrypt(-1915415063));
        assemblyResources.Add(
            StringDecryptor.Decrypt(-1915415116),
            StringDecryptor.Decrypt(-1915415457));
        assemblyResources.Add(
            StringDecryptor.Decrypt(-1915415551),
            StringDecryptor.Decrypt(-1915415512));
        assemblyResources.Add(
            StringDecryptor.Decrypt(-1915415322),
            StringDecryptor.Decrypt(-1915415415));
        assemblyResources.Add(
            StringDecryptor.Decrypt(-1915414717),
            StringDecryptor.Decrypt(-1915414676));
        assemblyResources.Add(
            StringDecryptor.Decrypt(-1915414740),
            StringDecryptor.Decrypt(-1915414592));
    }

    static string GetCultureName(CultureInfo culture)
    {
        // A null culture counts as the empty, invariant name, so a neutral request matches a
        // neutral loaded assembly.
        if (culture == null) return String.Empty;
        return culture.Name;
    }

    static Assembly FindLoadedAssembly(AssemblyName name)
    {
        // Only the simple name and the culture are compared, ignoring case. Version and public key
        // token are not checked.
        foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
        {
            var loadedName = assembly.GetName();
            if (String.Equals(loadedName.Name, name.Name, StringComparison.InvariantCultureIgnoreCase) &&
                String.Equals(GetCultureName(loadedName.CultureInfo), GetCultureName(name.CultureInfo), StringComparison.InvariantCultureIgnoreCase))
                return assembly;
        }
        return null;
    }

    static void CopyStream(Stream source, Stream target)
    {
        // Copies in 81920-byte chunks until Read returns 0.
        var buffer = new byte[81920];
        int read;
        while ((read = source.Read(buffer, 0, buffer.Length)) != 0)
            target.Write(buffer, 0, read);
    }

    static Stream OpenResource(string resourceName)
    {
        var assembly = Assembly.GetExecutingAssembly();

        // Resources whose name ends with a fixed suffix are Deflate-compressed. They are fully
        // inflated into a MemoryStream that is rewound to 0, so the caller reads from the start
        // after the compressed streams are disposed.
        if (resourceName.EndsWith(StringDecryptor.Decrypt(-1915414549)))
        {
            using (var compressed = assembly.GetManifestResourceStream(resourceName))
            using (var inflater = new DeflateStream(compressed, CompressionMode.Decompress))
            {
                var result = new MemoryStream();
                CopyStream(inflater, result);
                result.Position = 0;
                return result;
            }
        }

        return assembly.GetManifestResourceStream(resourceName);
    }

    static Stream OpenResource(Dictionary<string, string> resources, string name)
    {
        string resourceName;
        // Returns null when no resource is mapped for the key, and LoadEmbedded treats that as
        // "not embedded".
        if (resources.TryGetValue(name, out resourceName))
            return OpenResource(resourceName);
        return null;
    }

    static byte[] ReadAllBytes(Stream stream)
    {
        var bytes = new byte[stream.Length];
        stream.Read(bytes, 0, bytes.Length);
        return bytes;
    }

    static Assembly LoadEmbedded(
        Dictionary<string, string> assemblies,
        Dictionary<string, string> symbols,
        AssemblyName name)
    {
        // For a request named Foo with culture de, the key is "de", then a fixed separator string,
        // then "foo". Neutral requests use only the lowercase name.
        var key =
            name.Name.ToLowerInvariant();

        if (name.CultureInfo != null &&
            !String.IsNullOrEmpty(name.CultureInfo.Name))
        {
            key = name.CultureInfo.Name + StringDecryptor.Decrypt(-1915414627) + key;
        }

        byte[] image;
        using (var assemblyStream = OpenResource(assemblies, key))
        {
            // No resource means null, and ResolveAssembly then records the name as failed.
            if (assemblyStream == null) return null;
            image = ReadAllBytes(assemblyStream);
        }

        {
            // When symbols are mapped for the same key, they are loaded together with the image.
            // The symbol stream is disposed in finally whether or not loading succeeds.
            var symbolStream = OpenResource(symbols, key);

            try
            {
                if (symbolStream != null)
                {
                    var symbolImage = ReadAllBytes(symbolStream);
                    return Assembly.Load(image, symbolImage);
                }
            }
            finally
            {
                if (symbolStream != null) symbolStream.Dispose();
            }
        }

        return Assembly.Load(image);
    }

    public static Assembly ResolveAssembly(object sender, ResolveEventArgs args)
    {
        // The lock covers only the failedNames dictionary. Scanning and loading happen outside it.
        lock (syncRoot)
        {
            if (failedNames.ContainsKey(args.Name)) return null;
        }

        var name = new AssemblyName(args.Name);

        // An assembly that is already loaded is returned as it is, so the same image is not loaded
        // twice.
        var assembly = FindLoadedAssembly(name);
        if (assembly != null)
        {
            return assembly;
        }

        assembly = LoadEmbedded(assemblyResources, symbolResources, name);

        if (assembly == null)
        {
            lock (syncRoot)
            {
                // The failure is recorded before the retargetable fallback, so a nested
                // AssemblyResolve for the same name raised by Assembly.Load returns null straight
                // away.
                failedNames[args.Name] = true;
            }

            if ((name.Flags & AssemblyNameFlags.Retargetable) != 0)
            {
                assembly = Assembly.Load(name);
            }
        }

        return assembly;
    }

    public static void InstallResolver()
    {
        // Exchange returns the earlier value, so only the first call adds the handler and later
        // calls return without adding it again.
        if (Interlocked.Exchange(ref installed, 1) == 1) return;
        AppDomain.CurrentDomain.AssemblyResolve += ResolveAssembly;
    }
}

static partial class StringDecryptor
{
    /// <summary>
    /// Decoded strings keyed by id. Decrypt also locks on this object, which serializes every use
    /// of the reader and keys.
    /// </summary>
    static StringCache cache;
    /// <summary>
    /// A single key used for every record when the payload header gives a nonzero length. Otherwise
    /// it stays null and rowKeyLength is used instead.
    /// </summary>
    static byte[] sharedKey;
    /// <summary>
    /// Accumulates values from the caller checks and key setup. Later comparisons against it decide
    /// the marker return, the token pass, the ASCII path and the numeric replacement.
    /// </summary>
    static int state;
    /// <summary>
    /// The executing assembly's public key token, or null when the assembly has none.
    /// </summary>
    static byte[] tokenKey;
    /// <summary>
    /// Fixed per-record key length. A value of -1 means each record stores its own length.
    /// </summary>
    static short rowKeyLength;
    /// <summary>
    /// Added to by the static constructor and consumed once when Decode first builds the key, which
    /// then resets it to 0.
    /// </summary>
    static int seed;
    static CallerFlags callerFlags;
    static PayloadReader reader;
    /// <summary>
    /// The key derived on the first decode. Later decodes reuse it without touching the resource
    /// header again.
    /// </summary>
    static int baseKey;

    /// <summary>
    /// Inspects the frame that triggered type initialization and classifies it as coming through
    /// RuntimeMethodHandle, with no declaring type, or normal. Each case XORs a different value
    /// into checksum and sets callerFlags, and the result is added to seed.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    static StringDecryptor()
    {
        int checksum;
        int skip;
        int k1 = -84751166;
        int k2 = 1049153310 - k1;
        cache = new StringCache(52);

        skip = 2;
        // StackTrace(2) skips two frames, so GetFrame(0) is the caller two levels up. If that
        // frame does not exist, frame 1 of a full trace is used.
        var trace = new StackTrace(skip, false);
        skip -= 2;
        var frame = trace.GetFrame(skip);

        int frameIndex = skip;

        if (frame == null)
        {
            trace = new StackTrace();
            frameIndex = 1;
            frame = trace.GetFrame(frameIndex);
        }

        // Built only from fixed constants. The values that differ between runs come from the
        // branch-dependent XORs below.
        checksum = -~~-~-(-~-~~((k1 ^ 1301565831) - k2)) ^ -~-~-~~-(-~~(-1363356928 + k1 + k2));

        var method = frame != null ? frame.GetMethod() : null;

        if (frame != null)
            checksum ^= ~-~-(-~~-~-~((k1 ^ -902902118) - k2));

        var declaringType = method != null ? method.DeclaringType : null;
        if (declaringType == typeof(RuntimeMethodHandle))
        {
            callerFlags |= CallerFlags.Reflection;
            checksum ^= -1218654835 - k1 + k2 + skip;
        }
        else if (declaringType == null)
        {
            // With no declaring type, the frame just above decides: IsTrustedCaller sets either
            // Trusted or Untrusted.
            if (IsTrustedCaller(trace, frameIndex))
            {
                callerFlags = CallerFlags.Trusted | callerFlags;
                checksum ^= ~-(-~~-~-~(1184590983 ^ k1 ^ k2)) - skip;
            }
            else
            {
                callerFlags = CallerFlags.Untrusted | callerFlags;
                checksum ^= -~-~-~-~~-~(-1218692686 - k1 + k2);
            }
        }
        else
        {
            checksum ^= -~-~~-(-~~(k1 + 1218631607 - k2)) - skip;
            callerFlags |= CallerFlags.Trusted;
        }

        seed += checksum;
    }

    /// <summary>
    /// Returns a cached string if there is one and otherwise decodes and caches it. Decode runs
    /// while the cache lock is held, so the shared stream position and keys are never used by two
    /// threads at once.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static string Decrypt(int id)
    {
        var owner = cache;
        lock (owner)
        {
            var text = cache.Lookup(id);
            if (text != null) return text;
            return Decode(id, true);
        }
    }

    /// <summary>
    /// Decodes one record. On the first call, or after the reader is released, it opens the payload
    /// and derives the key. It then seeks to the record for id and either follows a redirect by
    /// looping, or decodes, decompresses and converts the bytes. Non-transient results are interned
    /// and cached when cacheResult is set.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    static string Decode(int id, bool cacheResult)
    {
        var k1 = 1028788427;
        var k2 = k1 + 1322941279;
        int word, key;
        string result = null;
        bool redirected = false;

        while (true)
        {
            // After a redirect, the new id may already be cached, and then no stream access is
            // needed.
            if (redirected)
            {
                result = cache.Lookup(id);
                if (result != null) return result;
            }

            // Setup runs whenever reader is null, which is on the first decode and again after the
            // cache fills and the reader is released.
            if (reader == null)
            {
                var executing = Assembly.GetExecutingAssembly();
                state |= -913952909 - k1 ^ k2;

                // The payload resource name is assembled from fixed integer words, two UTF-16
                // characters per word, except for the last word, which gives one.
                var builder = new StringBuilder();
                word = k1 + 1451655948 + k2;
                builder.Append((char)(word >> 16)).Append((char)word);
                word = -377242369 - k1 - k2;
                builder.Append((char)(word >> 16)).Append((char)word);
                word = k1 ^ -1854423840 ^ k2;
                builder.Append((char)word).Append((char)(word >> 16));
                word = k1 + 1860410207 - k2;
                builder.Append((char)(word >> 16)).Append((char)word);
                word = -785931097 - k1 + k2;
                builder.Append((char)(word >> 16)).Append((char)word);
                word = (k1 ^ -1855734560) - k2;
                builder.Append((char)word).Append((char)(word >> 16));
                word = k1 + 1322949464 ^ k2;
                builder.Append((char)word);

                var payload = executing.GetManifestResourceStream(builder.ToString());

                // Repeats the static constructor's caller inspection, but here the outcome changes
                // only state.
                int skip = 2;
                var trace = new StackTrace(skip, false);
                state ^= (k1 ^ 1317117399) + k2 | skip;
                skip -= 2;
                var frame = trace.GetFrame(skip);

                int frameIndex = skip;

                if (frame == null)
                {
                    trace = new StackTrace();
                    frameIndex = 1;
                    frame = trace.GetFrame(frameIndex);
                }

                var method = frame != null ? frame.GetMethod() : null;

                state ^= skip + (k1 + 1322941407 ^ k2);

                var declaringType = method != null ? method.DeclaringType : null;

                if (frame == null)
                    state ^= -914229848 - k1 - k2;

                bool suspicious = declaringType == typeof(RuntimeMethodHandle);

                state ^= 1322941375 + k1 ^ k2;
                if (!suspicious)
                {
                    suspicious = declaringType == null;
                    if (suspicious)
                    {
                        if (IsTrustedCaller(trace, frameIndex))
                            suspicious = false;
                        else
                            state ^= -1322721996 - k1 + k2;
                    }
                }

                if (suspicious == (trace != null))
                    state = 32 ^ state;

                state ^= (k1 ^ -1317096101) - k2 | 1 + skip;

                reader = new PayloadReader(payload);

                // First header field: a nonzero length means the shared key follows; zero means
                // the next Int16 is the per-record key length.
                short sharedLength = (short)(reader.ReadInt16() ^ (short)(-~~-(-~~-(-~~(914429157 + k1 + k2)))));

                if (sharedLength == 0)
                    rowKeyLength = (short)(reader.ReadInt16() ^ (short)(~-~-(-~~-~((-1317119379 ^ k1) - k2))));
                else
                    sharedKey = reader.ReadBytes(sharedLength);

                tokenKey = GetPublicKeyToken(GetAssemblyName(executing));

                // The seed from the static constructor is used once and cleared.
                key = seed;
                seed = 0;

                long entropy = Entropy.Collect();
                key ^= (int)entropy;
                key ^= 1319447059 + k1 ^ k2;

                int mix = key;
                int acc = 0;
                int cursorSeed = mix;

                // Each value the cursor yields is folded into mix and acc. Release runs in finally
                // even if stepping throws.
                IGenerator<int> cursor = ((SequenceBase<int>)new Sequences.Cursor(-1322941281 - k1 | k2) { Seed = cursorSeed }).Open();

                try
                {
                    while (((IStepper)cursor).MoveNext())
                    {
                        int step = cursor.Current();
                        mix ^= acc - step << 2;
                        acc += mix >> 3;
                    }
                }
                finally
                {
                    if (cursor != null) cursor.Release();
                }

                int product = k1 + -213835033 - k2 + mix ^ (-1488195084 ^ k1) + k2;
                key ^= ~-(-~-~~-(-~~(1463323237 ^ k1 ^ k2)));
                int extra = (-914443870 - k1 - k2) * product % (942190840 + k1 + k2);
                key += extra;

                state = state & 1182884477 + k1 + k2 ^ (-1317095835 ^ k1) - k2;

                // Stored so that later calls take the else branch and skip all of the setup above.
                baseKey = key;

                // Without the Trusted flag, state is forced to a fixed value, and the comparisons
                // below depend on it.
                if ((callerFlags & CallerFlags.Trusted) == 0)
                    state = -914405201 - k1 - k2;
            }
            else
            {
                key = baseKey;
            }

            // When state matches this fixed value, a three-character marker string is returned and
            // the payload is not read.
            if (state == (1322915525 + k1 ^ k2))
            {
                var marker = new char[3];
                marker[0] = (char)(-1322941191 - k1 + k2);
                marker[1] = '0';
                marker[2] = (char)(1322941351 + k1 ^ k2);
                result = new string(marker);
                return result;
            }

            // The id is combined with the key and constants to give an absolute stream position
            // for the record.
            int offset = id ^ -1596074324 - k1 + k2 ^ key;
            offset ^= (k1 ^ -1888817693) - k2;

            reader.GetStream().Position = offset;

            byte[] rowKey;
            if (sharedKey != null)
            {
                rowKey = sharedKey;
            }
            else
            {
                short keyLength;
                // A stored length of -1 means each record starts with its own key length, which is
                // XORed with the offset.
                if (rowKeyLength == -1)
                    keyLength = (short)(reader.ReadInt16() ^ -1322933291 - k1 + k2 ^ offset);
                else
                    keyLength = rowKeyLength;
                if (keyLength == 0)
                {
                    rowKey = null;
                }
                else
                {
                    rowKey = reader.ReadBytes(keyLength);

                    // Key byte b is XORed with byte (b & 3) of baseKey. For example, b = 5 uses
                    // shift 8, which is the second-lowest byte.
                    for (int b = 0; b != rowKey.Length; ++b)
                        rowKey[b] ^= (byte)(baseKey >> ((3 & b) << 3));
                }
            }

            // The masked header word carries either a redirect tag, or three flag bits plus the
            // data length.
            int header = reader.ReadInt32() ^ offset ^ -~~-(-~-~~(k1 ^ 1561689426 ^ k2)) ^ key;

            // A redirect record holds four bytes that are reassembled in the order 1, 0, 3, 2 from
            // high to low and mixed into a new id. The loop then restarts with it.
            if (header == (-1322941281 - k1 | k2))
            {
                var redirect = reader.ReadBytes(4);
                id = (k1 ^ -1170898193) + k2 ^ key;
                id = (redirect[2] | redirect[3] << 16 | redirect[0] << 8 | redirect[1] << 24) ^ -id;
                redirected = true;
                continue;
            }

            bool ascii = (header & (159292661 - k1 ^ k2)) != 0;
            bool compressed = (header & 1451320075 + k1 + k2) != 0;
            bool transient = (header & (1233034485 - k1 ^ k2)) != 0;

            // Clears the flag bits so that only the byte count of the data is left.
            header &= (-1585537822 ^ k1) - k2;

            var data = reader.ReadBytes(header);

            var keyBytes = rowKey;
            // The key must have at least three bytes, because bytes 0, 1 and 2 are read.
            byte keyByte = keyBytes[1];
            int dataLength = data.Length;

            // The chaining value starts from the data length and key byte 1.
            byte previous = (byte)(11 + dataLength ^ keyByte + 7);

            uint generator = (keyBytes[0] | (uint)keyBytes[2] << 8) + ((uint)previous << 3);

            ushort keyStream = 0;

            // A linear congruential step runs on every even index. Its upper 16 bits supply two
            // key-stream bytes, the low byte first and then the high byte.
            for (int i = 0; i < dataLength; i++)
            {
                if ((1 & i) == 0)
                {
                    generator = generator * (uint)(1323155212 + k1 ^ k2) + (uint)((k1 ^ 1319633490) + k2);
                    keyStream = (ushort)(generator >> 16);
                }

                var streamByte = (byte)keyStream;
                keyStream >>= 8;

                byte current = data[i];
                // Each output byte XORs the key byte, the encoded byte, the previous encoded byte
                // plus 3 and the stream byte. The encoded byte is saved beforehand because
                // previous must stay ciphertext.
                data[i] = (byte)(keyByte ^ current ^ previous + 3 ^ streamByte);

                previous = current;
            }

            if ((tokenKey != null) != !(state == k1 + 1324549093 - k2))
            {
                for (int j = 0; j < header; j++)
                {
                    // Byte j uses token byte j & 7 rotated left by 3. For example, 0x81 becomes
                    // 0x0C.
                    byte tokenByte = tokenKey[7 & j];
                    tokenByte = (byte)(tokenByte << 3 | tokenByte >> 5);
                    data[j] = (byte)(data[j] ^ tokenByte);
                }
            }

            int check = state - 12;

            byte[] plain;
            int textLength;
            if (!compressed)
            {
                plain = data;
                textLength = header;
            }
            else
            {
                // The first four bytes give the plain length in byte order 1, 0, 3, 2 from high to
                // low. For example, {0x00, 0x00, 0x10, 0x00} gives 16, and decompression starts at
                // index 4.
                textLength = data[2] |
                     (data[0] << 16) |
                     (data[3] << 8) |
                     (data[1] << 24);
                plain = new byte[textLength];

                Decompress(data, 4, plain);
            }

            // The ASCII path widens each byte to a char. Otherwise the bytes are read as UTF-16LE.
            if (ascii && check == (k1 ^ -1318710117 ^ k2))
            {
                var chars = new char[textLength];
                for (int n = 0; n < textLength; n++)
                    chars[n] = (char)plain[n];
                result = new string(chars);
            }
            else
            {
                result = Encoding
                    .Unicode
                    .GetString(plain, 0, plain.Length);
            }

            check += -914449036 - k1 - k2 + (check & 3) << 5;

            // When the state-derived check does not match, the text is replaced by a number
            // computed from id and header, formatted with a one-character format string.
            if (check != (k1 + 1323434981 ^ k2))
            {
                int numeric = id + header ^ -1322004711 - k1 + k2 ^ check & (-1317103124 ^ k1 ^ k2);
                var format = new StringBuilder();
                word = -1322941191 - k1 + k2;
                format.Append((char)(byte)word);

                result = numeric.ToString(format.ToString());
            }

            // Transient records are returned without being cached or interned.
            if (!transient & cacheResult)
            {
                result = string.Intern(result);
                cache.Store(id, result);
                // Once 52 strings are cached, the stream and keys are released. A later decode for
                // an uncached id runs the setup again.
                if (cache.Count() == 52)
                {
                    reader.Close();
                    reader = null;
                    sharedKey = null;
                    tokenKey = null;
                }
            }

            return result;
        }
    }

    static AssemblyName GetAssemblyName(Assembly assembly)
    {
        // Falls back to parsing FullName if GetName throws.
        try
        {
            return assembly.GetName();
        }
        catch
        {
            return new AssemblyName(assembly.FullName);
        }
    }

    static byte[] GetPublicKeyToken(AssemblyName name)
    {
        // An empty token is treated like a missing one, so callers only need to check for null.
        var token = name.GetPublicKeyToken();
        if (token != null && token.Length == 0)
            token = null;
        return token;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static bool IsTrustedCaller(StackTrace trace, int index)
    {
        // Looks at the frame one above the given index and accepts it only if its declaring
        // assembly has an 8-byte token whose first and last bytes equal fixed values.
        var frame = trace.GetFrame(index + 1);

        var assembly = frame != null ? frame.GetMethod()?.DeclaringType?.Assembly : null;
        if (assembly != null)
        {
            var name = GetAssemblyName(assembly);
            var token = GetPublicKeyToken(name);
            if (token != null && token.Length == 8 && token[0] == 183 && token[7] == 137)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Expands an LZ-style stream. A flag byte governs the next eight items, starting with the
    /// lowest bit: a set bit means a two-byte back-reference and a clear bit means one literal
    /// byte. Decompression stops when output is full.
    /// </summary>
    static void Decompress(byte[] input, int position, byte[] output)
    {
        var written = 0;
        int mask, from;

        var flags = 0;
        mask = 128;

        var outputLength = output.Length;

        while (written < outputLength)
        {
            // The mask starts at 128, so the first shift reaches 256 and loads a flag byte. Each
            // later group of eight items loads the next one.
            if ((mask <<= 1) == 256)
            {
                mask = 1;
                flags = input[position++];
            }

            if ((flags & mask) != 0)
            {
                // Bytes 0x0C 0x05 give count (0x0C >> 2) + 3 = 6 and distance 0x0C05 & 1023 = 5.
                var count = (input[position] >> 2) + 3;
                var distance = (input[position] << 8 | input[position + 1]) & 1023;
                position += 2;
                from = written - distance;
                // A distance reaching before the start of the output ends decoding and leaves the
                // rest of output zero.
                if (from < 0) return;

                // The copy may overlap bytes written in this same loop, so distance 1 repeats the
                // last byte count times.
                while ((count = count - 1) >= 0 && written < outputLength)
                {
                    output[written++] = output[from++];
                }
            }
            else
            {
                output[written++] = input[position++];
            }
        }
    }

    /// <summary>
    /// Open-addressing table of strings keyed by an int hash, with linear probing. Its size is
    /// always a power of two, so hash &amp; (length - 1) picks the starting slot.
    /// </summary>
    internal sealed class StringCache
    {
        Entry[] entries;
        int count;

        public StringCache()
        {
            entries = new Entry[16];
        }

        public StringCache(int capacity)
        {
            // The capacity is doubled, then size doubles from 16 until it reaches it: 52 becomes
            // 104, which gives 128 slots.
            int size = 16;
            capacity <<= 1;
            while (size < capacity && size > 0)
                size <<= 1;

            // If doubling overflows to a negative value, size falls back to 16.
            if (size < 0)
                size = 16;
            entries = new Entry[size];
        }

        public int Count()
        {
            return count;
        }

        /// <summary>
        /// Doubles the table and reinserts every occupied entry at its new slot, then recounts the
        /// entries. If the doubled length overflows, it returns without growing.
        /// </summary>
        void Grow()
        {
            var old = entries;
            var oldLength = old.Length;
            var newLength = oldLength * 2;
            if (newLength <= 0)
                return;

            var grown = new Entry[newLength];
            int used = 0;

            for (int i = 0; i < oldLength; i++)
            {
                var text = old[i].Text;
                if (text != null)
                {
                    var hash = old[i].Hash;
                    int slot = hash & newLength - 1;

                    while (true)
                    {
                        if (grown[slot].Text == null)
                        {
                            grown[slot].Text = text;
                            grown[slot].Hash = hash;
                            used++;
                            break;
                        }

                        slot++;
                        if (slot >= newLength) slot = 0;
                    }
                }
            }

            entries = grown;
            count = used;
        }

        public string Lookup(int hash)
        {
            var table = entries;
            var length = table.Length;
            // Probing stops on a matching hash or an empty slot. An empty slot yields null.
            var slot = hash & length - 1;
            string text = null;

            while (true)
            {
                if (table[slot].Hash == hash)
                {
                    text = table[slot].Text;
                    break;
                }

                if (table[slot].Text == null) break;

                slot++;
                if (slot >= length) slot = 0;
            }

            return text;
        }

        public void Store(int hash, string text)
        {
            int slot;
            var table = entries;
            var length = table.Length;
            bool empty;
            // The table grows once more than half of its slots are used, which keeps probe runs
            // short and always leaves an empty slot so Lookup's probing ends.
            var limit = length >> 1;

            slot = hash & length - 1;

            while (true)
            {
                var current = table[slot].Hash;
                empty = table[slot].Text == null;

                // An existing hash gets its text replaced without changing count. Only a fresh
                // slot counts and may trigger Grow.
                if (current == hash || empty)
                {
                    table[slot].Text = text;
                    if (empty)
                    {
                        table[slot].Hash = hash;
                        count++;
                        if (count > limit) Grow();
                    }

                    break;
                }

                slot++;
                if (slot >= length) slot = 0;
            }
        }

        internal struct Entry
        {
            public int Hash;
            public string Text;
        }
    }

    /// <summary>
    /// Reads little-endian integers and byte blocks from the payload stream through a four-byte
    /// scratch buffer.
    /// </summary>
    sealed class PayloadReader
    {
        Stream stream;
        byte[] buffer;

        public PayloadReader(Stream stream)
        {
            this.stream = stream;
            buffer = new byte[4];
        }

        public Stream GetStream()
        {
            return stream;
        }

        public short ReadInt16()
        {
            Fill(2);
            // Bytes 0x34 0x12 give 0x1234.
            return (short)(buffer[0] | buffer[1] << 8);
        }

        public int ReadInt32()
        {
            Fill(4);
            return buffer[0] | buffer[1] << 8 | buffer[2] << 16 | buffer[3] << 24;
        }

        private void ThrowEndOfStream()
        {
            throw new EndOfStreamException();
        }

        void Fill(int count)
        {
            int filled = 0;
            int read;

            // A single byte uses ReadByte. Wider reads loop until they are filled, and
            // EndOfStreamException is thrown if the stream ends first.
            if (count == 1)
            {
                read = stream.ReadByte();
                if (read == -1)
                    ThrowEndOfStream();
                buffer[0] = (byte)read;
                return;
            }

            do
            {
                read = stream.Read(buffer, filled, count - filled);
                if (read == 0)
                    ThrowEndOfStream();
                filled += read;
            } while (filled < count);
        }

        public void Close()
        {
            var current = stream;
            stream = null;
            if (current != null)
                current.Close();

            // Clears both references so that the stream is closed only once.
            buffer = null;
        }

        public byte[] ReadBytes(int count)
        {
            // A negative count throws. A stream that ends early gives a shorter array instead of
            // an exception.
            if (count < 0)
                throw new ArgumentOutOfRangeException();

            var bytes = new byte[count];
            var total = 0;

            do
            {
                var read = stream.Read(bytes, total, count);
                if (read == 0) break;

                total += read;
                count -= read;
            } while (count > 0);

            if (total != bytes.Length)
            {
                var trimmed = new byte[total];
                Buffer.BlockCopy(bytes, 0, trimmed, 0, total);
                bytes = trimmed;
            }

            return bytes;
        }
    }
}

/*
 * Supplies assemblies the runtime cannot find by loading them from manifest resources embedded in
 * this executable. RegisterResolver hooks OnAssemblyResolve to the current AppDomain once. Each
 * resolve request first skips names that failed before, then reuses an already loaded assembly
 * with the same simple name and culture. Otherwise it reads the mapped resource, inflating it when
 * its name ends with the compressed suffix, and loads it from bytes. Names that cannot be resolved
 * are remembered in failedNames, the only state guarded by syncRoot.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Threading;

internal static class AssemblyResolver
{
    private static object syncRoot = new object();
    /// <summary>
    /// Holds requested full names that could not be resolved; a hit makes OnAssemblyResolve return
    /// null at once, which also stops the nested resolve raised by the retargetable fallback.
    /// </summary>
    private static Dictionary<string, bool> failedNames = new Dictionary<string, bool>();
    private static Dictionary<string, string> assemblyResources = new Dictionary<string, string>();
    /// <summary>
    /// Uses the same keys as assemblyResources; Assembly.Load is given symbols only for keys
    /// present here.
    /// </summary>
    private static Dictionary<string, string> symbolResources = new Dictionary<string, string>();
    /// <summary>
    /// This is 0 until RegisterResolver runs and 1 afterwards; it is swapped atomically so
    /// concurrent callers subscribe the handler once.
    /// </summary>
    private static int registered = 0;
    
    static AssemblyResolver()
    {
        //assemblyResources: key is assembly base name, value is resource name of ManifestResourceMap
        assemblyResources.Add(Strings.Get(-917742388), Strings.Get(-917742370));
        assemblyResources.Add(Strings.Get(-917742345), Strings.Get(-917742459));
        assemblyResources.Add(Strings.Get(-917742406), Strings.Get(-917742520));
        assemblyResources.Add(Strings.Get(-917742483), Strings.Get(-917742479));
        assemblyResources.Add(Strings.Get(-917742548), Strings.Get(-917742137));
        assemblyResources.Add(Strings.Get(-917742183), Strings.Get(-917742160));
        assemblyResources.Add(Strings.Get(-917742210), Strings.Get(-917742296));
        assemblyResources.Add(Strings.Get(-917741847), Strings.Get(-917741940));
        assemblyResources.Add(Strings.Get(-917741898), Strings.Get(-917741969));
        assemblyResources.Add(Strings.Get(-917742033), Strings.Get(-917742029));
    }
    
    private static string GetCultureName(CultureInfo ci)
    {
        // Treats a null culture as the empty name, so an invariant-culture assembly and a request
        // without a culture compare equal.
        if (ci == null)
        {
            return string.Empty;
        }
        
        return ci.Name;
    }
    
    private static Assembly FindLoadedAssembly(AssemblyName name)
    {
        Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
        foreach (Assembly assembly in assemblies)
        {
            AssemblyName name2 = assembly.GetName();
            // Matches only the simple name and culture, ignoring version and public key token, so
            // any loaded version of the assembly satisfies the request.
            if (string.Equals(name2.Name, name.Name, StringComparison.InvariantCultureIgnoreCase) && string.Equals(GetCultureName(name2.CultureInfo), GetCultureName(name.CultureInfo), StringComparison.InvariantCultureIgnoreCase))
            {
                return assembly;
            }
        }
        return null;
    }
    
    private static void CopyStream(Stream input, Stream output)
    {
        byte[] array = new byte[81920];
        int num;
        // Copies in 81920-byte chunks until Read returns 0; a 200000-byte stream takes three reads
        // with data plus a final empty one.
        while ((num = input.Read(array, 0, array.Length)) != 0)
        {
            output.Write(array, 0, num);
        }
    }
    
    private static Stream OpenResourceStream(string streamName)
    {
        Assembly executingAssembly = Assembly.GetExecutingAssembly();//do NOT use Assembly.GetCallingAssembly() here, it can find the wrong manifest stream.
        // Resources whose name ends with this suffix are stored deflate-compressed; they are
        // inflated fully into memory so the caller gets a stream with a known Length.
        if (streamName.EndsWith(Strings.Get(-917741586)))
        {
            using (Stream input = executingAssembly.GetManifestResourceStream(streamName))
            using (DeflateStream deflateStream = new DeflateStream(input, CompressionMode.Decompress))
            {
                var ms = new MemoryStream();
                CopyStream(deflateStream, ms);
                // Rewinds so the caller reads the inflated bytes from the start; the compressed
                // input is disposed when the using blocks end.
                ms.Position = 0;
                return ms;
            }
        }
        else
        {
            return executingAssembly.GetManifestResourceStream(streamName);
        }
    }
    
    private static Stream OpenMappedStream(Dictionary<string, string> resourceMap, string baseName)
    {
        string text;
        if (resourceMap.TryGetValue(baseName, out text))
            return OpenResourceStream(text);
        return null;
    }
    
    private static byte[] ReadAllBytes(Stream stream)
    {
        // Sizes the buffer from stream.Length, so it relies on a stream that reports its length,
        // as both streams from OpenResourceStream do.
        byte[] array = new byte[stream.Length];
        stream.Read(array, 0, array.Length);
        return array;
    }
    
    private static Assembly LoadFromResources(Dictionary<string, string> nameMap, Dictionary<string, string> resourceMap, AssemblyName name)
    {
        var baseName = name.Name.ToLowerInvariant();
        //Prepend Culture for mapping lookups
        if (name.CultureInfo != null && !string.IsNullOrEmpty(name.CultureInfo.Name))
        {
            // Satellite requests are keyed by the culture name, then the separator, then the
            // lowercased name; culture de and name Foo give de, the separator, then foo.
            baseName = name.CultureInfo.Name + Strings.Get(-917741584) + baseName;
        }
        
        byte[] array;
        //Look in map for resource name
        using (Stream stream = OpenMappedStream(nameMap, baseName))
        {
            if (stream == null) return null; //Not found, exit
            array = ReadAllBytes(stream);    //off to get byte array, dispose of Stream
        }
        
        //Look for symbols
        using (Stream stream2 = OpenMappedStream(resourceMap, baseName))
        {
            if (stream2 != null)
            {
                var array2 = ReadAllBytes(stream2);
                return Assembly.Load(array, array2);    //load assembly and symbols
            }
        }
        
        return Assembly.Load(array);    //no symbols, can just load assembly
    }
    
    public static Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
    {
        Assembly assembly;
        lock (syncRoot)
        {
            //Check recursion
            if (failedNames.ContainsKey(args.Name))
            {
                return null;
            }
        }
        
        var name = new AssemblyName(args.Name);
        
        //Check if already loaded
        assembly = FindLoadedAssembly(name);
        
        if (assembly != null) return assembly;
        
        //Not loaded, try to load from Embedded Resources
        assembly = LoadFromResources(assemblyResources, symbolResources, name);
        
        if (assembly == null)
        {
            lock (syncRoot)
            {
                failedNames[args.Name] = true;   //record that we failed
            }
            
            // The failure is recorded before this load, so if the load raises AssemblyResolve
            // again the nested call returns null instead of recursing.
            if ((name.Flags & AssemblyNameFlags.Retargetable) != 0)
            {
                assembly = Assembly.Load(name);
            }
        }
        
        return assembly;
    }

    public static void RegisterResolver()
    {
        //Subscribe OnAssemblyResolve to enable Embedded Resource Loading, only one time
        if (Interlocked.Exchange(ref registered, 1) == 1)
        {
            return;
        }
        
        AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;
    }
}

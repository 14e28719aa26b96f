/*
 * Answers questions about an assembly: its folder, its version, a "name major.minor.build" title,
 * paths relative to its folder, and whether a module is loaded in the current AppDomain. Methods
 * taking an optional assembly fall back to the assembly that called them.
 */
namespace Welvidor.WPFAPI.Utils;

using System;
using System.IO;
using System.Linq;
using System.Reflection;

public static class AssemblyUtils
{
    public static string GetAssemblyDirectory(Assembly assembly = null)
    {
        assembly ??= Assembly.GetCallingAssembly();
        return Path.GetDirectoryName(assembly.Location);
    }

    public static Version GetVersion(Assembly assembly = null)
    {
        assembly ??= Assembly.GetCallingAssembly();
        return assembly.GetName().Version;
    }

    public static string GetVersionStr(Assembly assembly = null)
    {
        // The assembly is resolved here rather than left to GetVersion, whose own fallback would
        // see this library as the caller.
        assembly ??= Assembly.GetCallingAssembly();
        return GetVersion(assembly).ToString(3);
    }

    public static string GetApplicationTitle(Assembly assembly = null)
    {
        assembly ??= Assembly.GetCallingAssembly();

        var name = assembly.GetName();

        return $"{name.Name} {name.Version.ToString(3)}";
    }

    public static string EnsureFullPath(string path)
    {
        if (Path.IsPathRooted(path))
        {
            return path;
        }

        return GetFullPath(path, Assembly.GetCallingAssembly());
    }

    public static string GetFullPath(string subpath, Assembly assembly = null)
    {
        assembly ??= Assembly.GetCallingAssembly();
        return Path.GetFullPath(Path.Combine(GetAssemblyDirectory(assembly), subpath));
    }

    public static bool IsModuleLoaded(string file)
    {
        if (string.IsNullOrEmpty(file))
        {
            throw new ArgumentNullException(nameof(file), "Parameter is null or empty!");
        }

        var fullPath = EnsureFullPath(file);
        var name = Path.GetFileName(fullPath);
        var assemblies = AppDomain.CurrentDomain.GetAssemblies().ToList();

        // A backslash marks a path: the file must exist and a non-dynamic loaded assembly must
        // report exactly that Location. Dynamic assemblies are skipped because they have no file
        // location.
        if (file.Contains('\\'))
        {
            return File.Exists(fullPath) && assemblies.Exists(a => !a.IsDynamic && a.Location == fullPath);
        }

        // Otherwise the match is by simple name, so both "Foo.dll" and "Foo" find an assembly
        // named Foo.
        return assemblies.Exists(a => a.GetName().Name == name || a.GetName().Name == Path.GetFileNameWithoutExtension(name));
    }
}

// A stand-in for the Zenranix Modeler's utility library: only the members that mxconvert calls.
using System;
using System.Collections.Generic;
using System.IO;

namespace Zenranix.Modeler.Utility
{
    [AttributeUsage(AttributeTargets.Parameter)]
    public class NotNullAttribute : Attribute { }


    /// <summary>
    /// Marks a class that the program's start registers under the interfaces it implements.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ServiceAttribute : Attribute { }


    public interface IFileSystem
    {
        bool FileExists(string path);
        bool DirectoryExists(string path);
        string[] GetFilesInDirectory(string directory, string searchPattern, SearchOption searchOption);
        void DeleteDirectory(string directory);
    }


    [Service]
    public class FileSystem : IFileSystem
    {
        public bool FileExists(string path)
        {
            return File.Exists(path);
        }


        public bool DirectoryExists(string path)
        {
            return Directory.Exists(path);
        }


        public string[] GetFilesInDirectory(string directory, string searchPattern, SearchOption searchOption)
        {
            return Directory.GetFiles(directory, searchPattern, searchOption);
        }


        public void DeleteDirectory(string directory)
        {
            Directory.Delete(directory, true);
        }
    }


    public static class PathUtil
    {
        /// <summary>
        /// True when the full path lies inside the root folder, e.g. not for "root/../x.txt".
        /// </summary>
        public static bool IsInRootPath(string path, string rootPath)
        {
            string root = Path.TrimEndingDirectorySeparator(Path.GetFullPath(rootPath)) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.Ordinal);
        }


        public static string ToRelativePath(string path, string rootPath)
        {
            return Path.GetRelativePath(rootPath, path);
        }
    }


    public class Result<T>
    {
        public bool Failed { get; }
        public string ErrorMessage { get; }
        public Exception Exception { get; }
        public T Value { get; }


        public Result(T value)
        {
            this.Value = value;
        }


        public Result(string errorMessage, Exception exception)
        {
            this.Failed = true;
            this.ErrorMessage = errorMessage;
            this.Exception = exception;
        }
    }
}


namespace Zenranix.Modeler.Utility.Progress
{
    /// <summary>
    /// A named list of steps that a runner carries out in order.
    /// </summary>
    public class Process
    {
        public string Name { get; }
        public List<Action> Steps { get; } = new List<Action>();


        public Process(string name)
        {
            this.Name = name;
        }
    }
}

/*
 * Deletes directory trees and splits path strings. Failures during deletion are logged, not
 * thrown. Before splitting, backslashes are turned into forward slashes. Extension stripping asks
 * PlatformUtils for the current platform's executable extension, so its result depends on the OS
 * the code runs on.
 */
using System;
using System.IO;
using System.Linq;
using Hypocrite.Core.Container;
using Hypocrite.Core.Logging.Interfaces;
using GalnoNia.Native.Utils;

namespace GalnoNia.Native.Services;

public class DirectoryService
{
  [Injection]
  private ILoggingService LoggingService { get; set; }

  /// <summary>
  /// Removes the files, then the subfolders, then the folder itself. A missing path does nothing.
  /// Any exception is logged through LoggingService and not rethrown, so deletion can stop partway.
  /// </summary>
  public void DeleteEverythingUnderDirectory(string path)
  {
    try
    {
      if(!Directory.Exists(path))
      {
        return;
      }

      var downloadDirectory = new DirectoryInfo(path);
      var fileInfos = downloadDirectory.GetFiles();
      foreach(var fileInfo in fileInfos)
      {
        fileInfo.Delete();
      }

      var subDrInfos = downloadDirectory.GetDirectories();
      foreach(var subDrInfo in subDrInfos)
      {
        subDrInfo.Delete(true);
      }

      downloadDirectory.Delete(true);
    }
    catch(Exception exc)
    {
      LoggingService.Error("Error while cleaning directory", exc);
    }
  }

  /// <summary>
  /// Matches parts against trailing segments, starting from the end. For example, "a/b/c.txt" with
  /// parts ["c.txt","b"] returns "a". Any mismatch throws ArgumentException.
  /// </summary>
  public string GetFirstPathPart(string path, string[] parts)
  {
    var remainingPart = Uri.UnescapeDataString(path)
      .Replace("\\", "/")
      .Reverse();

    for(var i = 0; i < parts.Length; i++)
    {
      if(new string(remainingPart.TakeWhile(x => x != '/').Reverse().ToArray()) != parts[i])
      {
        throw new ArgumentException();
      }

      remainingPart = remainingPart.SkipWhile(x => x != '/')
        .Skip(1);
    }

    return new string(remainingPart.Reverse().ToArray()).TrimEnd('/')
      .TrimEnd('\\');
  }


  /// <summary>
  /// Keeps everything up to and including the last '/', so "C:\x\y.txt" gives "C:/x/". An input
  /// with no separator gives an empty string.
  /// </summary>
  public string GetDirectoryFromFilePath(string filePath)
  {
    filePath = filePath.Replace("\\", "/");
    return new string(filePath.Reverse().SkipWhile(x => x != '/')
      .Reverse().ToArray());
  }

  /// <summary>
  /// Returns everything after the last separator; with no separator, the whole input comes back.
  /// </summary>
  public string GetFileNameFromFilePath(string filePath)
  {
    filePath = filePath.Replace("\\", "/");
    return new string(filePath.Reverse().TakeWhile(x => x != '/')
      .Reverse().ToArray());
  }

  /// <summary>
  /// Only Windows has a non-blank extension, so on other platforms the path is returned unchanged.
  /// On Windows, "app.exe" gives "app", and the comparison is case-sensitive.
  /// </summary>
  public string GetPathWithoutFileExtension(string filePath)
  {
    var ext = PlatformUtils.GetExtensionStabled();
    if(string.IsNullOrWhiteSpace(ext))
    {
      return filePath;
    }

    var reversedPath = filePath.Reverse().ToArray();
    var reversedExtension = ext.Reverse().ToArray();
    for(var i = 0; i < ext.Length; i++)
    {
      if(reversedExtension[i] != reversedPath[i])
      {
        throw new ArgumentException("Wrong file extension");
      }
    }

    return new string(reversedPath.Skip(ext.Length).Reverse().ToArray());
  }
}

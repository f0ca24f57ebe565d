using System;
using System.Runtime.InteropServices;

namespace GalnoNia.Native.Utils;

/// <summary>
/// Works only on macOS. Every import loads AppKit by absolute path, so calling on other systems
/// fails when the library is loaded.
/// </summary>
public class MacIconHelper
{
  [DllImport("/System/Library/Frameworks/AppKit.framework/AppKit", EntryPoint = "objc_getClass")]
  private static extern IntPtr objc_getClass(string className);

  [DllImport("/System/Library/Frameworks/AppKit.framework/AppKit", EntryPoint = "sel_registerName")]
  private static extern IntPtr sel_registerName(string selectorName);

  [DllImport("/System/Library/Frameworks/AppKit.framework/AppKit", EntryPoint = "objc_msgSend")]
  private static extern IntPtr objc_msgSend(IntPtr receiver, IntPtr selector);

  /// <summary>
  /// This overload matches the three-argument selector. Selectors that take fewer arguments get
  /// IntPtr.Zero padding.
  /// </summary>
  [DllImport("/System/Library/Frameworks/AppKit.framework/AppKit", EntryPoint = "objc_msgSend")]
  private static extern IntPtr objc_msgSend(IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2, IntPtr arg3);

  private static IntPtr ToNSString(string str)
  {
    var nsStringClass = objc_getClass("NSString");
    var selector = sel_registerName("stringWithUTF8String:");
    // stringWithUTF8String: expects a null-terminated byte buffer, which this unmanaged copy of
    // the string provides; the NSString copies it, so the buffer is freed afterwards.
    var buffer = Marshal.StringToHGlobalAuto(str);
    try
    {
      return objc_msgSend(nsStringClass, selector, buffer, IntPtr.Zero, IntPtr.Zero);
    }
    finally
    {
      Marshal.FreeHGlobal(buffer);
    }
  }

  private static IntPtr ToNSImage(string filePath)
  {
    var nsImageClass = objc_getClass("NSImage");

    var selectorAlloc = sel_registerName("alloc");
    var selectorInitWithContentsOfFile = sel_registerName("initWithContentsOfFile:");

    // Выделяем память и инициализируем NSImage
    var imageAlloc = objc_msgSend(nsImageClass, selectorAlloc);
    var nsFilePath = ToNSString(filePath);

    // initWithContentsOfFile: returns nil, which arrives here as IntPtr.Zero, when the image
    // cannot be loaded. SetIconForFile relies on that.
    return objc_msgSend(imageAlloc, selectorInitWithContentsOfFile, nsFilePath, IntPtr.Zero, IntPtr.Zero);
  }

  public static void SetIconForFile(string iconPath, string targetPath)
  {
    // Указатель на класс NSWorkspace
    var nsWorkspaceClass = objc_getClass("NSWorkspace");

    // Вызываем метод sharedWorkspace
    var selectorSharedWorkspace = sel_registerName("sharedWorkspace");
    var sharedWorkspace = objc_msgSend(nsWorkspaceClass, selectorSharedWorkspace);

    // Преобразуем путь к иконке в NSImage
    var iconImage = ToNSImage(iconPath);
    // An unreadable icon file ends the call quietly, without touching the target.
    if(iconImage == IntPtr.Zero)
    {
      return;
    }

    // Преобразуем путь к файлу в NSString
    var filePath = ToNSString(targetPath);

    // Вызываем метод setIcon:forFile:options:
    var selectorSetIconForFile = sel_registerName("setIcon:forFile:options:");
    var options = IntPtr.Zero; // Опции не используем
    objc_msgSend(sharedWorkspace, selectorSetIconForFile, iconImage, filePath, options);
  }
}

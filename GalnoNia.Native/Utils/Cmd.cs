/*
 * Builds processes from CmdOptions and runs them, packing the outcome into a CommandLineRunResult.
 * RunAsync creates the process through CreateHiddenProcess and starts it. It then either collects
 * stdout and the exit code or leaves the process running. Null options fall back to the shared
 * CmdOptions.Default.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace GalnoNia.Native.Utils;

internal class Cmd
{
  public Process CreateHiddenProcess(string appPath, string args, CmdOptions options)
  {
    // A null options argument uses the shared defaults: hidden, no window, stdout redirected and
    // no OS shell.
    var o = options ?? CmdOptions.Default;

    return new Process
    {
      StartInfo = new ProcessStartInfo
      {
        FileName = appPath,
        Arguments = args,
        CreateNoWindow = o.CreateNoWindow,
        WindowStyle = o.WindowStyle,
        RedirectStandardOutput = o.RedirectStdOut,
        UseShellExecute = o.UseOsShell,
        WorkingDirectory = o.WorkingDirectory
      }
    };
  }

  public Process CreateHiddenProcess(string appPath, string args)
  {
    return CreateHiddenProcess(appPath, args, CmdOptions.Default);
  }

  public async Task<CommandLineRunResult> RunAsync(string appPath, string args, CmdOptions options, bool waitForExit)
  {
    var process = CreateHiddenProcess(appPath, args, options);
    var res = new CommandLineRunResult
    {
      AppPath = appPath,
      Args = args
    };
    try
    {
      // Stdout is read to the end before waiting, so a child that fills the pipe cannot stall the
      // wait. This path needs RedirectStdOut; without it, StandardOutput throws and the catch
      // records the failure.
      if(waitForExit)
      {
        process.Start();
        res.Output = await process.StandardOutput.ReadToEndAsync();

        await process.WaitForExitAsync();
        res.ExitType = CommandLineExitTypes.Ok;
        res.ExitCode = process.ExitCode;
        if(!process.HasExited)
        {
          process.Kill();
        }
      }
      else
      {
        // ExitType is not set on this branch, so it keeps its default, ExceptionBeforeRun (0), and
        // ExitCode stays 0.
        process.Start();
        // The run is not waited for, so Output stays empty; the child's output is drained in the
        // background so that it never blocks on a full pipe.
        _ = process.StandardOutput.ReadToEndAsync();
      }
    }
    catch(Exception ex)
    {
      // Every exception ends here, including one thrown after Start. int.MaxValue marks that no
      // real exit code was read.
      res.ExitCode = int.MaxValue;
      res.ExitType = CommandLineExitTypes.ExceptionBeforeRun;
      res.Msg = ex.ToString();
    }

    return res;
  }


  public async Task<CommandLineRunResult> RunAsync(string appPath, string args, bool waitForExit)
  {
    return await RunAsync(appPath, args, CmdOptions.Default, waitForExit);
  }
}

internal class CmdOptions
{
  /// <summary>
  /// Default is one shared instance with settable properties, so changing it changes every later
  /// call that falls back to it.
  /// </summary>
  static CmdOptions()
  {
    Default = new CmdOptions();
  }

  public CmdOptions()
  {
  }

  public CmdOptions(bool useOsShell = false, bool createNoWindow = true, ProcessWindowStyle windowStyle = ProcessWindowStyle.Hidden, bool redirectStdOut = true) : this()
  {
    UseOsShell = useOsShell;
    CreateNoWindow = createNoWindow;
    WindowStyle = windowStyle;
    RedirectStdOut = redirectStdOut;
  }

  public bool CreateNoWindow { get; set; } = true;
  public ProcessWindowStyle WindowStyle { get; set; } = ProcessWindowStyle.Hidden;
  public bool RedirectStdOut { get; set; } = true;

  public static CmdOptions Default { get; }
  public bool UseOsShell { get; set; }
  public string WorkingDirectory { get; set; }
}

internal enum CommandLineExitTypes
{
  ExceptionBeforeRun = 0,
  Ok = 1
}

internal class CommandLineRunResult
{
  public string AppPath { get; set; }
  public string Args { get; set; }
  public CommandLineExitTypes ExitType { get; set; }
  public int ExitCode { get; set; }
  public string Msg { get; set; }
  public string Output { get; set; }
  /// <summary>
  /// AppPath and Args are joined as they are; any space between them has to come from Args.
  /// </summary>
  public string Command => AppPath + Args;
}

// Stand-in for the maker's library com.beltelor.LORVARELLib: the logger (writes to the console's error stream).
using System;
using System.Collections.Immutable;
using System.Linq;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Logger {
  public static class Log {
    public enum Level : byte { VERBOSE, DEBUG, INFO, WARN, ERROR }

    public static ILog d { get; } = new ConsoleLog();
  }

  public interface ILog {
    Log.Level level { get; set; }
    void log(Log.Level level, LogEntry entry);

    bool isDebug() => level <= Log.Level.DEBUG;
    void debug(string message) => log(Log.Level.DEBUG, new LogEntry(message));
    void info(string message) => log(Log.Level.INFO, new LogEntry(message));
    void error(string message, object context = null) =>
      log(Log.Level.ERROR, new LogEntry(message, context: F.opt(context as UnityEngine.Object)));
  }

  class ConsoleLog : ILog {
    public Log.Level level { get; set; } = Log.Level.INFO;

    public void log(Log.Level level, LogEntry entry) {
      if (level >= this.level) Console.Error.WriteLine($"[{level}] {entry}");
    }
  }

  public sealed record Backtrace(string stackTrace);

  public sealed record LogEntry(
    string message, ImmutableArray<Tpl<string, string>> tags = default,
    ImmutableArray<Tpl<string, string>> extras = default, Option<Backtrace> backtrace = default,
    Option<UnityEngine.Object> context = default
  ) {
    public override string ToString() =>
      message + string.Concat(new[] { tags, extras }.Where(a => !a.IsDefault).SelectMany(a => a).Select(t => $" {t._1}={t._2}"))
      + context.fold("", c => $" (context: {c.name})");
  }
}

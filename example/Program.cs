/*
 * Builds the scene named by the first argument and prints its snapshot. Each typed line then goes
 * to the scene as a command, and only the snapshot lines that changed are printed, "-" for lines
 * gone and "+" for lines added.
 */
using System;
using System.Collections.Generic;
using System.Linq;

// The host's part: loads one play scene, runs its frames and takes the player's input as typed lines.
public static class Scenes {
  public static Scene build(string name, string[] options) {
    switch (name) {
      case "minecraft":
        // IndexOf gives -1 when "tool-level" is absent, so the index becomes 0 and the tool level
        // is 0; otherwise it points at the next argument, which int.Parse reads.
        var toolLevel = Array.IndexOf(options, "tool-level") + 1;
        return MinecraftScene.build(options.Contains("finished-before"), toolLevel > 0 ? int.Parse(options[toolLevel]) : 0);
      case "interstitial": return InterstitialScene.build(options);
      case "standard": return LevelFinishedParts.attach(StandardScene.build(), options.Contains("first-play"));
      case "rc": return RcScene.build();
      case "skateboard": return SkateboardScene.build();
      case "tank": return TankScene.build();
      default: throw new ArgumentException($"unknown scene: {name}");
    }
  }
}

public static class Program {
  public static int Main(string[] args) {
    if (args.Length == 0) {
      Console.Error.WriteLine("usage: dotnet run --project example -- <minecraft [finished-before] [tool-level N]|standard [first-play]|rc|skateboard|tank|interstitial [video [FILE] [skippable]]>");
      return 2;
    }
    var scene = Scenes.build(args[0], args.Skip(1).ToArray());
    var before = scene.snapshot();
    before.ForEach(Console.WriteLine);
    string line;
    while ((line = Console.ReadLine()) != null && line.Trim() != "quit") {
      Console.WriteLine("> " + line);
      // A failing command prints its message after "!", and the loop still prints the diff and
      // goes on.
      try { scene.exec(line); }
      catch (Exception e) { Console.WriteLine("! " + e.Message); }
      var now = scene.snapshot();
      foreach (var gone in without(before, now)) Console.WriteLine("  - " + gone);
      foreach (var added in without(now, before)) Console.WriteLine("  + " + added);
      before = now;
    }
    return 0;
  }

  /// <summary>
  /// Works as a multiset difference: each line of others cancels only one equal line, so lines [a,
  /// a, b] with others [a] gives [a, b].
  /// </summary>
  static List<string> without(List<string> lines, List<string> others) {
    var rest = others.ToList();
    return lines.Where(line => !rest.Remove(line)).ToList();
  }
}

// Stand-in for the AdvancedInspector editor plug-in: its inspector attributes, which do nothing at runtime.
using System;

namespace AdvancedInspector;

public enum HelpType { None, Info, Warning, Error }
public enum HelpPosition { After, Before }

public class HelpAttribute : Attribute {
  public HelpAttribute(HelpType type, string message) { }
  public HelpPosition Position { get; set; }
}

public class InspectAttribute : Attribute { }
public class ReadOnlyAttribute : Attribute { }
public class CreateDerivedAttribute : Attribute { }
public class DontAllowSceneObjectAttribute : Attribute { }

public class GroupAttribute : Attribute {
  public GroupAttribute(string name) { }
}

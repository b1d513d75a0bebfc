/*
 * Adds a pause panel prefab to the standard play UI. Its Init clones that prefab under the UI's
 * own transform and passes the new instance to the base Init, so every play UI built on this class
 * gets its own pause panel.
 */
using System;
using Assets.Code.Screens.Bindings;
using JetBrains.Annotations;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.Screens.PlayUI {
public class StandardPlayUI : StandardPlayUIBase {

  [SerializeField, NotNull]
  PausePanelBindingPrefab _pausePanel;

  [Serializable]
  public class PausePanelBindingPrefab : TagPrefab<PausePanelBinding> { }

  public class Init : StandardPlayUIBase.Init {
    public Init(StandardPlayUI backing, StandardPlayUIBase.StandardPlayUIConstructorParams parameters) : base(backing,
      parameters, backing._pausePanel.prefab.clone(parent: backing.transform)) { }
  }
}
}

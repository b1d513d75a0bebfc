/*
 * Plain bag of shared init references: models, menu terrain, car material factory and default
 * drive audio, all public and unset by default.
 */
using Assets.Code.Cars.assets;
using Assets.Code.Cars.Customizable;

namespace Assets.Code.Init {
  public class CommonInitArgs {
    public ModelsInitPart modelsInitPart;
    public Ferr2DT_PathTerrain menuTerrain;
    public CarMaterialFactory carMaterialFactory;
    public CarAudioDataSO defaultCarDriveAudio;
  }
}

/*
 * Gathers every dependency that screen setup needs into one object: models, prefs, screen
 * bindings, ads, analytics, configuration, camera, car assets and reactive streams. Callers use
 * the public constructor. It takes a MainControllerInitArgs plus the per-game values, and reads
 * the rest from args and args.commonArgs. That constructor forwards everything to the private one,
 * which copies each value into a readonly field and builds the loading-cover init from the binding
 * and gameData. Since every field is readonly, the bundle's references cannot change after
 * construction, though the objects they point to still can.
 */
using System.Collections.Immutable;
using Assets.Code.Ads.GreedyGame;
using Assets.Code.Cars;
using Assets.Code.Cars.assets;
using Assets.Code.Cars.Customizable;
using Assets.Code.Configuration;
using Assets.Code.GameType;
using Assets.Code.Models;
using Assets.Code.Screens;
using Assets.Code.Screens.Dialogs.Unlock_dialog;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.Factories;
using Assets.Code.Utils;
using com.beltelor.LORVARELGame.Analytics;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.Init;
using com.beltelor.LORVARELGame.tlpiab;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using Assets.modules.screen_controller;

namespace Assets.Code.Init {
    /// <summary>
    /// Outside code can only build this through the public constructor, because the full
    /// constructor is private, so each instance is filled from a MainControllerInitArgs.
    /// </summary>
    public sealed class ScreensInitPartArgs {
        public readonly DataForGameType gameData;
        public readonly ModelsInitPart.AllCars allCars;
        public readonly ImmutableArray<WorldModel> wModels;
        public readonly GamePrefs gamePrefs;
        public readonly ScreensBinding screens; 
        public readonly Screens.RateUs rateUs;
        public readonly RectTransform additionalButtonsPanel;
        public readonly IRxRef<WorldModel> selectedWorld;
        public readonly bool useParentalGate;
        public readonly bool useFirstSessionExperience;
        public readonly Utils.Audio coinCollectSound;
        public readonly Subject<ScreenEvent> eventStream;
        public readonly AdsInitPart adsPart;
        public readonly Ferr2DT_PathTerrain menuTerrain;
        public readonly LORVARELAnalytics analytics;
        /// <summary>
        /// Like carUnlocksController and ggPromotion, this is wrapped in Option, marking the
        /// subsystem as possibly absent, so consumers must handle the empty case.
        /// </summary>
        public readonly Option<ITLPIAB> iab;
        public readonly IDelayedInitSubsystem<LORVARELConfig> lorvarelConfig;
        public readonly GameConfigCommon gameConfigCommon;
        public readonly IGameSpecificConfig gameConfig;
        public readonly LazyVal<DialogFactory> dialogFactory;
        public readonly IDelayedInitSubsystem<TLPXPromoStatefulConfig> lorvarelXPromoConfig;
        public readonly IRxVal<bool> somethingEverPurchased;
        public readonly Option<CarUnlocksController> carUnlocksController;
        public readonly ScreenController<ScreenEvent, Screens.enums.ScreensEnum>.IgnoreBackClicks ignoreBackPresses;
        public readonly Option<Ads.GreedyGame.GreedyGamePromotion.Init> ggPromotion;
        public readonly Camera mainCamera;
        /// <summary>
        /// This is not passed in directly. The private constructor builds it from
        /// loadingCoverBinding, and no field keeps the bare binding.
        /// </summary>
        public readonly LoadingCoverBinding.Init loading;
        public readonly UnlockedFeatures unlockedFeatures;
        public readonly CarMaterialFactory carMaterialFactory;
        public readonly CarAudioDataSO defaultCarDriveAudio;

        /// <summary>
        /// Parameter order differs from field order, and this constructor takes loadingCoverBinding
        /// as a raw binding rather than the Init stored in loading. Match arguments by position
        /// with care when adding a parameter. Neighbouring parameters of the same type, such as the
        /// useParentalGate and useFirstSessionExperience bools, would be swapped silently.
        /// </summary>
        private ScreensInitPartArgs(
            DataForGameType gameData,
            ImmutableArray<WorldModel> wModels, GamePrefs gamePrefs, ScreensBinding screens, RateUs rateUs,
            RectTransform additionalButtonsPanel, IRxRef<WorldModel> selectedWorld,
            AdsInitPart adsPart, Ferr2DT_PathTerrain menuTerrain, LORVARELAnalytics analytics, Option<ITLPIAB> iab,
            IDelayedInitSubsystem<LORVARELConfig> lorvarelConfig, GameConfigCommon gameConfigCommon,
            IGameSpecificConfig gameConfig, LazyVal<DialogFactory> dialogFactory,
            IDelayedInitSubsystem<TLPXPromoStatefulConfig> lorvarelXPromoConfig,
            Option<CarUnlocksController> carUnlocksController,
            ScreenController<ScreenEvent, Screens.enums.ScreensEnum>.IgnoreBackClicks ignoreBackPresses,
            bool useParentalGate, bool useFirstSessionExperience, Utils.Audio coinCollectSound, Subject<ScreenEvent> eventStream,
            IRxVal<bool> somethingEverPurchased, Option<Ads.GreedyGame.GreedyGamePromotion.Init> ggPromotion, Camera mainCamera, ModelsInitPart.AllCars allCars,
            LoadingCoverBinding loadingCoverBinding, UnlockedFeatures unlockedFeatures, 
            CarMaterialFactory carMaterialFactory, CarAudioDataSO defaultCarDriveAudio
        ) {
            this.gameData = gameData;
            this.wModels = wModels;
            this.gamePrefs = gamePrefs;
            this.screens = screens;
            this.rateUs = rateUs;
            this.additionalButtonsPanel = additionalButtonsPanel;
            this.selectedWorld = selectedWorld;
            this.useParentalGate = useParentalGate;
            this.useFirstSessionExperience = useFirstSessionExperience;
            this.coinCollectSound = coinCollectSound;
            this.eventStream = eventStream;
            this.somethingEverPurchased = somethingEverPurchased;
            this.carUnlocksController = carUnlocksController;
            this.adsPart = adsPart;
            this.menuTerrain = menuTerrain;
            this.analytics = analytics;
            this.iab = iab;
            this.lorvarelConfig = lorvarelConfig;
            this.gameConfigCommon = gameConfigCommon;
            this.gameConfig = gameConfig;
            this.dialogFactory = dialogFactory;
            this.lorvarelXPromoConfig = lorvarelXPromoConfig;
            this.ignoreBackPresses = ignoreBackPresses;
            this.ggPromotion = ggPromotion;
            this.mainCamera = mainCamera;
            this.allCars = allCars;
            this.unlockedFeatures = unlockedFeatures;
            this.carMaterialFactory = carMaterialFactory;
            this.defaultCarDriveAudio = defaultCarDriveAudio;
            // The third argument is passed as null. The text image is read from gameData here, so
            // gameData must already be set, and if it is a null reference this line throws.
            loading = new LoadingCoverBinding.Init(
                loadingCoverBinding,
                gameData.loadingTextImage,
                null
            );
        }

        /// <summary>
        /// Most dependencies come from args. Models, gamePrefs, menuTerrain, carMaterialFactory and
        /// defaultCarDriveAudio come from args.commonArgs. gameData, selectedWorld, adsPart,
        /// gameConfig, the unlocks controller, both flags, mainCamera and allCars come from the
        /// caller. The chained call must follow the private constructor's order, for example
        /// useParentalGate before useFirstSessionExperience.
        /// </summary>
        public ScreensInitPartArgs(MainControllerInitArgs args, DataForGameType gameData, IRxRef<WorldModel> selectedWorld,
            AdsInitPart adsPart, IGameSpecificConfig gameConfig, Option<CarUnlocksController> carUnlocksControllerOpt,
            bool useParentalGate, bool useFirstSessionExperience, Camera mainCamera, ModelsInitPart.AllCars allCars
        ) : this(
            gameData,
            args.commonArgs.modelsInitPart.wModels, args.commonArgs.modelsInitPart.gamePrefs, args.screens, args.rateUs, 
            args.additionalButtonsPanel, selectedWorld, adsPart, args.commonArgs.menuTerrain,
            args.analytics, args.iab,
            args.lorvarelConfig, args.gameConfigCommon, gameConfig, args.dialogFactory,
            args.lorvarelXPromoConfig, carUnlocksControllerOpt, args.ignoreBackPresses, useParentalGate, 
            useFirstSessionExperience, args.coinCollectSound, args.eventStream, args.somethingEverPurchased, args.ggPromotion,
            mainCamera, allCars, args.loadingCoverBinding, args.unlockedFeatures, 
            args.commonArgs.carMaterialFactory, args.commonArgs.defaultCarDriveAudio
        ) { }
    }
}

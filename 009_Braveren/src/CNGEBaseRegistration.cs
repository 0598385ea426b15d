/*
 * Registers an extender with the host framework and starts and stops its services. GetDependencies
 * reports, by name, the services it needs and the services it offers. PreInit only sets the
 * _isPreInit flag, and Init returns InitError unless that flag is set, so PreInit must come first.
 * Init registers snapshot factories keyed by interface type, publishes service objects and
 * implementing types through PublicInterface, and registers command classes with the
 * ICommandRegistry it fetches. It then attaches thumbnail and waveform generators to the shared
 * caches and subscribes to system events. ShutDown unregisters command classes through the same
 * registry and shuts down subsystems that Init started.
 */
using System;

using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands;
using Braveren.TaltaNia.Commands.Sequence;
using Braveren.TaltaNia.AssetDb;

using Braveren.AppFramework;

/// <summary>
/// Lifecycle holder for this extender, driven through the ExtenderRegistration overrides. Between
/// calls it keeps only the _isPreInit flag. Everything it sets up lives in static registries,
/// singletons and PublicInterface, and nothing in Init guards against a repeat. A second Init call
/// would therefore run all of its registrations and publications again on those shared objects.
/// </summary>
public class CNGEBaseRegistration : ExtenderRegistration
{
	/// <summary>
	/// A new instance starts unprepared. Until PreInit runs, Init stops at its first check and
	/// returns InitError without touching any registry.
	/// </summary>
	public CNGEBaseRegistration()
	{
		_isPreInit = false;
	}



	/// <summary>
	/// Fills both out parameters with fresh arrays of service names on each call and never fails.
	/// The names are plain strings, so the compiler does not tie them to the interfaces this class
	/// fetches and publishes. Renaming one of those interfaces means editing its string here by
	/// hand.
	/// </summary>
	public override Error GetDependencies( out string[] depending, out string[] publishing )
	{
		// Names of the services this extender reports as offered. Most of them match a
		// PublicInterface.Publish call in Init. IOperatorManager and IEffectManager both resolve
		// there to the same CXMLOperatorManager object.
		publishing	= new string[]{	"IOperatorManager", 
									"IEffectManager",
									"IOperatorProperty",
									"IDocumentManager",
									"IPlayerController",
									"IPlayeeController",
									"IMediaManager",
									"IEffectPiconCreator",
									"IDbGuidToImageSource",
									"IObjectToDisplayInfo",
									"IVolumeConverter",
									"ISequenceToSnapshot",
									"IArchiverService",
									"ICacheMaintenance",
									"IMGHandling"
								  };
		// Names of the services this extender reports as needed. Init fetches two of them,
		// ICommandRegistry and ISystem, through PublicInterface.Get, and returns InterfaceNotFound
		// when either is null.
		depending	= new string[] 	{	"ICommandRegistry",
										"ISystem",
										"RTFX2Wrapper",
										"IStringTranslator",
										"IAssetTypeRegistry"
									};
		// No condition is checked; the arrays are always returned together with NoError.
		return Error.NoError;
	}

	/// <summary>
	/// Runs only once PreInit has set the flag. The order is: core subsystem start-up, object
	/// factory and snapshot registration, service publication, command registration, cache
	/// generator registration, then notifications and system event subscription. Each failure check
	/// returns an Error value at once and does not undo earlier steps. After a failed Init, some
	/// registrations and publications therefore remain in place.
	/// </summary>
	public override Error Init()
	{
		// Guard on the only field. If Init is called on a fresh instance without PreInit, the flag
		// is still false from the constructor, so the method returns InitError before Fx_Main or
		// any registry is touched.
		if ( _isPreInit == false )
		{
			return Error.InitError;
		}
		
		// Started before anything else in Init. ShutDown calls Fx_Main.DeInit only after it has
		// unregistered its command classes, and only if it found the command registry.
		Fx_Main.Init();

		// CMTimeFactory, CIRTTitler and CIRTEffectEditor are registered straight after Fx_Main
		// starts. Each has an Unregister call near the end of ShutDown.
		CMTimeFactory.Register();

		CIRTTitler.Register();

		CIRTEffectEditor.Register();


		// Both interfaces are fetched here but checked for null only after every snapshot factory
		// and published service below. commandRegistry is first used for the command list, and
		// os2kSystem only for the event subscriptions at the very end.
		ICommandRegistry	commandRegistry		= PublicInterface.Get<ICommandRegistry>();
		ISystem				os2kSystem			= PublicInterface.Get<ISystem>();

        // Singleton factory lookup. If it returns null, Init ends with InitError, but Fx_Main and
        // the three Register calls above have already run and are left as they are.
        vfRTObjectFactory vfObjectFactory = vfRTObjectFactory.Instance();
		if (null == vfObjectFactory)
		{
			return Error.InitError;
		}

		// A new DefvfRTObjectCreator is built and registered each time this runs. ShutDown makes
		// the same call with another new instance.
		vfObjectFactory.RegisterObjectCreator(new DefvfRTObjectCreator());

		// Snapshot factories are keyed by the type argument, since the DelegateByKeyInvoker is
		// parameterised with Type as its key. Each call wraps a static FactoryMethod taking
		// CFactoryArgs in a TypedArgsDelegate, so this first call ties IRouting to
		// CIRouting.FactoryMethod. A new snapshot type needs another call of this same shape. The
		// method group must match the TypedArgsDelegate signature, or the line will not compile.
		CObjectSnapshot.RegisterIObjectSnapshotImplementation<Braveren.TaltaNia.IRouting>(new DelegateByKeyInvoker<Type, CObjectSnapshot.CFactoryArgs>.TypedArgsDelegate(CIRouting.FactoryMethod));
		CObjectSnapshot.RegisterIObjectSnapshotImplementation<Braveren.TaltaNia.ICategories>(new DelegateByKeyInvoker<Type, CObjectSnapshot.CFactoryArgs>.TypedArgsDelegate(CICategories.FactoryMethod));
		CObjectSnapshot.RegisterIObjectSnapshotImplementation<Braveren.TaltaNia.IMediaExtern>(new DelegateByKeyInvoker<Type, CObjectSnapshot.CFactoryArgs>.TypedArgsDelegate(CIMediaExtern.FactoryMethod));
		CObjectSnapshot.RegisterIObjectSnapshotImplementation<Braveren.TaltaNia.IBaseClip>(new DelegateByKeyInvoker<Type, CObjectSnapshot.CFactoryArgs>.TypedArgsDelegate(CIBaseClip.FactoryMethod));
		CObjectSnapshot.RegisterIObjectSnapshotImplementation<Braveren.TaltaNia.ISuggestions>(new DelegateByKeyInvoker<Type, CObjectSnapshot.CFactoryArgs>.TypedArgsDelegate(CISuggestions.FactoryMethod));
		CObjectSnapshot.RegisterIObjectSnapshotImplementation<Braveren.TaltaNia.ISource>(new DelegateByKeyInvoker<Type, CObjectSnapshot.CFactoryArgs>.TypedArgsDelegate(CISource.FactoryMethod));
		CObjectSnapshot.RegisterIObjectSnapshotImplementation<Braveren.TaltaNia.IAccessProperty>(new DelegateByKeyInvoker<Type, CObjectSnapshot.CFactoryArgs>.TypedArgsDelegate(CIAccessProperty.FactoryMethod));
		CObjectSnapshot.RegisterIObjectSnapshotImplementation<Braveren.TaltaNia.ISequence>(new DelegateByKeyInvoker<Type, CObjectSnapshot.CFactoryArgs>.TypedArgsDelegate(CISequence.FactoryMethod));
		CObjectSnapshot.RegisterIObjectSnapshotImplementation<Braveren.TaltaNia.IEffect>(new DelegateByKeyInvoker<Type, CObjectSnapshot.CFactoryArgs>.TypedArgsDelegate(CIEffect.FactoryMethod));
		CObjectSnapshot.RegisterIObjectSnapshotImplementation<Braveren.TaltaNia.IEffectCollection>(new DelegateByKeyInvoker<Type, CObjectSnapshot.CFactoryArgs>.TypedArgsDelegate(CIEffectCollection.FactoryMethod));
		CObjectSnapshot.RegisterIObjectSnapshotImplementation<Braveren.TaltaNia.IClipMaskCollection>(new DelegateByKeyInvoker<Type, CObjectSnapshot.CFactoryArgs>.TypedArgsDelegate(CIClipMaskCollection.FactoryMethod));
		CObjectSnapshot.RegisterIObjectSnapshotImplementation<Braveren.TaltaNia.IImageSource>(new DelegateByKeyInvoker<Type, CObjectSnapshot.CFactoryArgs>.TypedArgsDelegate(CIImageSource.FactoryMethod));
		CObjectSnapshot.RegisterIObjectSnapshotImplementation<Braveren.TaltaNia.IResolution>(new DelegateByKeyInvoker<Type, CObjectSnapshot.CFactoryArgs>.TypedArgsDelegate(CIResolution.FactoryMethod));
		CObjectSnapshot.RegisterIObjectSnapshotImplementation<Braveren.TaltaNia.ITrack>(new DelegateByKeyInvoker<Type, CObjectSnapshot.CFactoryArgs>.TypedArgsDelegate(CITrack.FactoryMethod));
		CObjectSnapshot.RegisterIObjectSnapshotImplementation<Braveren.TaltaNia.ISceneList>(new DelegateByKeyInvoker<Type, CObjectSnapshot.CFactoryArgs>.TypedArgsDelegate(CISceneList.FactoryMethod));





        // The DVD snapshot types follow the same pattern. Each interface in the type argument
        // becomes its own key and is mapped to the FactoryMethod of the class named beside it.
        CObjectSnapshot.RegisterIObjectSnapshotImplementation<Braveren.TaltaNia.IDVDBucket>(new DelegateByKeyInvoker<Type, CObjectSnapshot.CFactoryArgs>.TypedArgsDelegate(CIDVDBucket.FactoryMethod));
        CObjectSnapshot.RegisterIObjectSnapshotImplementation<Braveren.TaltaNia.IDVDProject>(new DelegateByKeyInvoker<Type, CObjectSnapshot.CFactoryArgs>.TypedArgsDelegate(CIDVDProject.FactoryMethod));
        CObjectSnapshot.RegisterIObjectSnapshotImplementation<Braveren.TaltaNia.IDVDProjectDescription>(new DelegateByKeyInvoker<Type, CObjectSnapshot.CFactoryArgs>.TypedArgsDelegate(CIDVDProjectDescription.FactoryMethod));
        CObjectSnapshot.RegisterIObjectSnapshotImplementation<Braveren.TaltaNia.IDVDMenu>(new DelegateByKeyInvoker<Type, CObjectSnapshot.CFactoryArgs>.TypedArgsDelegate(CIDVDMenu.FactoryMethod));

		// Each interface appears only once in this list of snapshot registrations. The two
		// IMediaExtern entries are different types, as the comment further down explains.
		CObjectSnapshot.RegisterIObjectSnapshotImplementation<Braveren.TaltaNia.IDefinedClipBoundaries>(new DelegateByKeyInvoker<Type, CObjectSnapshot.CFactoryArgs>.TypedArgsDelegate(CIDefinedClipBoundaries.FactoryMethod));
		CObjectSnapshot.RegisterIObjectSnapshotImplementation<Braveren.TaltaNia.ICorrections>(new DelegateByKeyInvoker<Type, CObjectSnapshot.CFactoryArgs>.TypedArgsDelegate(CICorrections.FactoryMethod));
		CObjectSnapshot.RegisterIObjectSnapshotImplementation<Braveren.TaltaNia.ICorrectionsUI>(new DelegateByKeyInvoker<Type, CObjectSnapshot.CFactoryArgs>.TypedArgsDelegate(CICorrectionsUI.FactoryMethod));
		// CISmartCollection and CIExportCollection are written with their full namespace, unlike
		// their neighbours. That changes only how the class name is resolved; the key is still the
		// interface in the type argument.
		CObjectSnapshot.RegisterIObjectSnapshotImplementation<Braveren.TaltaNia.ISmartCollection>(new DelegateByKeyInvoker<Type, CObjectSnapshot.CFactoryArgs>.TypedArgsDelegate(Braveren.TaltaNia.CISmartCollection.FactoryMethod));
        CObjectSnapshot.RegisterIObjectSnapshotImplementation<Braveren.TaltaNia.IExportCollection>(new DelegateByKeyInvoker<Type, CObjectSnapshot.CFactoryArgs>.TypedArgsDelegate(Braveren.TaltaNia.CIExportCollection.FactoryMethod));
		CObjectSnapshot.RegisterIObjectSnapshotImplementation<Braveren.TaltaNia.IInputList>(new DelegateByKeyInvoker<Type, CObjectSnapshot.CFactoryArgs>.TypedArgsDelegate(CIInputList.FactoryMethod));
		CObjectSnapshot.RegisterIObjectSnapshotImplementation<Braveren.TaltaNia.ISoundstageVariation>(new DelegateByKeyInvoker<Type, CObjectSnapshot.CFactoryArgs>.TypedArgsDelegate(CISoundstageVariation.FactoryMethod));
        CObjectSnapshot.RegisterIObjectSnapshotImplementation<Braveren.TaltaNia.ITransition>(new DelegateByKeyInvoker<Type, CObjectSnapshot.CFactoryArgs>.TypedArgsDelegate(CITransition.FactoryMethod));
        CObjectSnapshot.RegisterIObjectSnapshotImplementation<Braveren.TaltaNia.IDescription>(new DelegateByKeyInvoker<Type, CObjectSnapshot.CFactoryArgs>.TypedArgsDelegate(CIDescription.FactoryMethod));
        // This IMediaExtern comes from the MultiCam namespace. It is a different Type from the
        // Braveren IMediaExtern registered earlier, so the two keys coexist.
        CObjectSnapshot.RegisterIObjectSnapshotImplementation<Cyrofen.TaltaNia.MultiCam.IMediaExtern>(new DelegateByKeyInvoker<Type, CObjectSnapshot.CFactoryArgs>.TypedArgsDelegate(CIMultiCamMediaExtern.FactoryMethod));
        CObjectSnapshot.RegisterIObjectSnapshotImplementation<Braveren.TaltaNia.IMotionTrack>(new DelegateByKeyInvoker<Type, CObjectSnapshot.CFactoryArgs>.TypedArgsDelegate(CIMotionTrack.FactoryMethod));
		// The class name need not mirror the interface name exactly. Here IPlaceholder maps to
		// CIPlaceHolder, and a few calls below IMaskPanelSource maps to CIPanelSource. Only the
		// type argument and the delegate target matter to the registration.
		CObjectSnapshot.RegisterIObjectSnapshotImplementation<Braveren.TaltaNia.IPlaceholder>(new DelegateByKeyInvoker<Type, CObjectSnapshot.CFactoryArgs>.TypedArgsDelegate(CIPlaceHolder.FactoryMethod));
		CObjectSnapshot.RegisterIObjectSnapshotImplementation<Braveren.TaltaNia.ISpeed>(new DelegateByKeyInvoker<Type, CObjectSnapshot.CFactoryArgs>.TypedArgsDelegate(CISpeed.FactoryMethod));
        CObjectSnapshot.RegisterIObjectSnapshotImplementation<Braveren.TaltaNia.IColors>(new DelegateByKeyInvoker<Type, CObjectSnapshot.CFactoryArgs>.TypedArgsDelegate(CIColors.FactoryMethod));
        CObjectSnapshot.RegisterIObjectSnapshotImplementation<Braveren.TaltaNia.IEffectSource>(new DelegateByKeyInvoker<Type, CObjectSnapshot.CFactoryArgs>.TypedArgsDelegate(CIEffectSource.FactoryMethod));
		CObjectSnapshot.RegisterIObjectSnapshotImplementation<Braveren.TaltaNia.IMaskPanelSource>(new DelegateByKeyInvoker<Type, CObjectSnapshot.CFactoryArgs>.TypedArgsDelegate(CIPanelSource.FactoryMethod));

		// The returned instance is not stored; the call is made for its effect. ShutDown ends this
		// object with CreativeElementsPixie.Shutdown.
		CreativeElementsPixie.Instance();

		// A single CXMLOperatorManager is published under two interfaces. Code that asks for
		// IOperatorManager and code that asks for IEffectManager are both handed this one object
		// and share its state.
		CXMLOperatorManager xmlOperatorManager = CXMLOperatorManager.Instance();

		PublicInterface.Publish<IOperatorManager>(xmlOperatorManager);
 		PublicInterface.Publish<IEffectManager>(xmlOperatorManager);

		// The explicit casts only name the interface each object is published as, since Publish is
		// generic on that interface. A class that did not implement it would fail at the cast
		// rather than be published.
		PublicInterface.Publish<IOperatorPropertyHelper>((IOperatorPropertyHelper)new COperatorPropertyHelper());
		// Some services are taken from Instance methods: DocumentManager here, and further down
		// CDbGuidToImageSource, CObjectToDisplayInfo, CISequenceToSnapshot, ArchiverService and
		// CDVDInfo. The controllers, importer, converter and helpers are built with new on every
		// Init call instead. ShutDown publishes DocumentManager.Instance() again as
		// IDocumentManager.
		PublicInterface.Publish<IDocumentManager>((IDocumentManager)DocumentManager.Instance());
		PublicInterface.Publish<IPlayerController>((IPlayerController)new CPlayerController());
		PublicInterface.Publish<IPlayeeController>((IPlayeeController)new CPlayeeController());
		PublicInterface.Publish<IMediaManager>((IMediaManager)CMediaManager.Instance(true));
		// Not published; the Instance call is kept only for its effect. ShutDown ends this handler
		// with CMediaManagerFlushHandler.Shutdown as its final teardown step.
		CMediaManagerFlushHandler.Instance();
		PublicInterface.Publish<IEffectPiconCreator>((IEffectPiconCreator)new EffectPiconCreator());
		// Several interfaces are published in this method without appearing among the publishing
		// names from GetDependencies. They include IProjectImporter, IVideoStandardService,
		// IForceRegistration, IImageEncodingService, IUpdateManager, IEffectPropertyHelper and
		// IDVDInfo.
		PublicInterface.Publish<IProjectImporter>((IProjectImporter)new ProjectImporter());
		PublicInterface.Publish<IVideoStandardService>((IVideoStandardService)new VideoStandardService());
		PublicInterface.Publish<IDbGuidToImageSource>((IDbGuidToImageSource)CDbGuidToImageSource.Instance());
		
		PublicInterface.Publish<Braveren.TaltaNia.IObjectToDisplayInfo>((Braveren.TaltaNia.IObjectToDisplayInfo)Braveren.TaltaNia.CObjectToDisplayInfo.Instance());
		
		PublicInterface.Publish<Braveren.TaltaNia.ISequenceToSnapshot>((Braveren.TaltaNia.ISequenceToSnapshot)Braveren.TaltaNia.CISequenceToSnapshot.Instance());
		PublicInterface.Publish<IVolumeConverter>((IVolumeConverter)new CVolumeMapping());
        PublicInterface.Publish<IForceRegistration>((IForceRegistration)new ForceRegistration());
		PublicInterface.Publish<IArchiverService>((IArchiverService)ArchiverService.Instance());
		PublicInterface.Publish<IImageEncodingService>((IImageEncodingService)new ImageEncodingService());
		PublicInterface.Publish<ICacheMaintenance>((ICacheMaintenance)new CCacheMaintenance());

		//Multicam
		PublicInterface.Publish<Cyrofen.TaltaNia.MultiCam.IXMLToProject>((Cyrofen.TaltaNia.MultiCam.IXMLToProject)new MultiCamXMLToProject());

		// The helper is created, InitDefaultCorrections runs on it, and only then is it published.
		// The object reachable through IEffectPropertyHelper has therefore already had that call.
		// Moving Publish above InitDefaultCorrections would expose the helper before then.
		CEffectPropertyHelper effectProperytHelper = new CEffectPropertyHelper();
		effectProperytHelper.InitDefaultCorrections();
		PublicInterface.Publish<IEffectPropertyHelper>(effectProperytHelper);

        // The global:: qualifier selects the CStaticSourceHelper declared in the global namespace,
        // so the name cannot resolve to a type of the same name in one of the imported namespaces.
        PublicInterface.Publish<Braveren.TaltaNia.Commands.Sequence.IStaticSourceHelper>((Braveren.TaltaNia.Commands.Sequence.IStaticSourceHelper)new global::CStaticSourceHelper());

		PublicInterface.Publish<IUpdateManager>((IUpdateManager)new UpdateManager());
		
		// ClassTypeImplementingInterface.Publish is given a Type, not an object. No instance of
		// CISpeedKeyframe or of the classes below is created here; only the link from each
		// interface to its implementing class is recorded. Because typeof is checked at compile
		// time, a renamed class breaks the build here.
		ClassTypeImplementingInterface.Publish<ISpeedKeyframe>(typeof(CISpeedKeyframe));
		ClassTypeImplementingInterface.Publish<IDoubleParameterValue>(typeof(DoubleParameterValue));
		ClassTypeImplementingInterface.Publish<ISolidColorBrushParameterValue>(typeof(SolidColorBrushParameterValue));
		ClassTypeImplementingInterface.Publish<ILinearGradientBrushParameterValue>(typeof(LinearGradientBrushParameterValue));
		ClassTypeImplementingInterface.Publish<IImageParameterValue>(typeof(ImageParameterValue));
		ClassTypeImplementingInterface.Publish<IMediaLayerParameters>(typeof(CMediaLayerParameters));
		ClassTypeImplementingInterface.Publish<IShapeLayerMediaParameters>(typeof(CShapeLayerMediaParameters));
		ClassTypeImplementingInterface.Publish<ILayerTimeChange>(typeof(CLayerTimeChange));
		ClassTypeImplementingInterface.Publish<IVideoFormatMatcher>(typeof(CVideoFormatMatcher));
		
		PublicInterface.Publish<IDVDInfo>((IDVDInfo)CDVDInfo.Instance());

		// This check comes after the snapshot registrations and after every publication above. If
		// the command registry is missing, Init returns InterfaceNotFound with those already in
		// place. None of the command classes, cache generators, notifications or event handlers
		// below is then set up.
		if ( commandRegistry == null )
		{
			return Error.InterfaceNotFound;
		}
		// The system interface is needed only for the SystemStarted and SystemShuttedDown
		// subscriptions at the end. Its absence still stops Init here, before any command class is
		// registered.
		if ( os2kSystem == null )
		{
			return Error.InterfaceNotFound;
		}

		
		// Command classes are handed to the registry as Type values; no command object is created
		// in this method. Each entry is a typeof expression, so renaming or deleting a command
		// class breaks the build here and wherever ShutDown names it. The blank-line groups do not
		// change behaviour. ShutDown keeps most of the same groups, so a new command is easiest to
		// keep paired by adding it to the matching group in both methods.
		commandRegistry.RegisterCommandClass( typeof( SequenceInsertCommand ) );
		commandRegistry.RegisterCommandClass( typeof( SequenceStuffInsertCommand ) );
        commandRegistry.RegisterCommandClass( typeof( SequenceInsertGroupProjectCommand ) );
		commandRegistry.RegisterCommandClass( typeof( SequenceAudioDuckingCommand ) );
		commandRegistry.RegisterCommandClass( typeof( SequenceCheckClipVolumeKeyExistCommand ) );
		commandRegistry.RegisterCommandClass( typeof( SequenceInsertTransitionCommand ) );
		commandRegistry.RegisterCommandClass( typeof( SequenceSliceCommand ) );
		commandRegistry.RegisterCommandClass( typeof( COpenDocumentCommand ) );
		commandRegistry.RegisterCommandClass( typeof( SequenceStopMotionInsertFrame ) );
		commandRegistry.RegisterCommandClass( typeof( SequenceStopMotionDeleteFrame ) );
		commandRegistry.RegisterCommandClass( typeof( SequenceStopMotionSetImageDuration ) );
		commandRegistry.RegisterCommandClass( typeof( SequenceStopMotionReplaceClip ) );
		commandRegistry.RegisterCommandClass( typeof( SequenceStopMotionDealCropCommand ) );
		commandRegistry.RegisterCommandClass( typeof( SequenceStopMotionSmoothCommand ) );
		commandRegistry.RegisterCommandClass( typeof( CCloseDocumentCommand ) );
		commandRegistry.RegisterCommandClass( typeof( CSaveDocumentCommand ) );
		commandRegistry.RegisterCommandClass( typeof( CDeleteDocumentCommand ) );
		commandRegistry.RegisterCommandClass( typeof( CSequenceSetFocusCommand ) );
		commandRegistry.RegisterCommandClass( typeof( CSequenceSelectCommand ) );
		commandRegistry.RegisterCommandClass( typeof( SequenceSelectionClearCommand ) );
		commandRegistry.RegisterCommandClass( typeof( SequenceSelectionSetDurationCommand ) );
		commandRegistry.RegisterCommandClass( typeof( CSequenceDeleteSelectedCommand ) );
		commandRegistry.RegisterCommandClass( typeof( CSequenceInsertTrackCommand ) );
		
		// Clip effect commands. ShutDown unregisters the same eight classes in the same order in
		// its own clip effect block.
		commandRegistry.RegisterCommandClass( typeof( ResetAllClipEffectCommand ) );
		commandRegistry.RegisterCommandClass( typeof( AddDefaultClipEffectCommand ) );
		commandRegistry.RegisterCommandClass( typeof( AddParameterClipEffectCommand ) );
		commandRegistry.RegisterCommandClass( typeof( DeleteClipEffectCommand ) );
		commandRegistry.RegisterCommandClass( typeof( MoveClipEffectCommand ) );
		commandRegistry.RegisterCommandClass( typeof( ActiavteClipEffectCommand ) );
		commandRegistry.RegisterCommandClass( typeof( ActivateAllClipEffectCommand ) );
		commandRegistry.RegisterCommandClass( typeof( AddDefaultCorrectionsCommand ) );

		commandRegistry.RegisterCommandClass( typeof( ResetAllTrackEffectCommand ) );

		// Formatter property commands, matched one for one, in the same order, by the formatter
		// block in ShutDown.
		commandRegistry.RegisterCommandClass( typeof( SetFormatterModesCommand ) );
		commandRegistry.RegisterCommandClass( typeof( FormatterPropertySetCommand ) );
		commandRegistry.RegisterCommandClass( typeof( FormatterPropertyInterpolationModeCommand ) );
		commandRegistry.RegisterCommandClass( typeof( FormatterPropertyPresetCommand ) );
		commandRegistry.RegisterCommandClass( typeof( FormatterPropertyParameterCommand ) );
		commandRegistry.RegisterCommandClass( typeof( FormatterInterpolationCommand ) );

		// The clip speed commands and CRoutingCommand form one block, both here and in ShutDown.
		commandRegistry.RegisterCommandClass( typeof( CClipSpeedDeleteCommand ) );
		commandRegistry.RegisterCommandClass( typeof( CClipSpeedSetModeCommand ) );
		commandRegistry.RegisterCommandClass( typeof( CClipSpeedSetOptionsCommand ) );
		commandRegistry.RegisterCommandClass( typeof( CClipSpeedSetSpeedCommand ) );
		commandRegistry.RegisterCommandClass( typeof( CClipSpeedApplyEffectCommand ) );
		commandRegistry.RegisterCommandClass( typeof( CRoutingCommand ) );
		
		// Track effect commands. ShutDown unregisters the same names, but it places
		// DeleteAllClipMaskCommand, which is registered on its own below, in the middle of this
		// group.
		commandRegistry.RegisterCommandClass( typeof( AddTrackEffectCommand ) );
		commandRegistry.RegisterCommandClass( typeof( SetTrackEffectCommand ) );
		commandRegistry.RegisterCommandClass( typeof( AddParameterTrackEffectCommand ) );
		commandRegistry.RegisterCommandClass( typeof( DeleteTrackEffectCommand ) );
		commandRegistry.RegisterCommandClass( typeof( MoveTrackEffectCommand ) );
		commandRegistry.RegisterCommandClass( typeof( ActivateTrackEffectCommand ) );
		commandRegistry.RegisterCommandClass( typeof( ActivateAllTrackEffectCommand ) );
		commandRegistry.RegisterCommandClass( typeof( EffectInterpolationCommand ) );
		commandRegistry.RegisterCommandClass( typeof( EffectPropertyParameterCommand ) );
		commandRegistry.RegisterCommandClass( typeof( EffectPropertyPresetCommand ) );
		commandRegistry.RegisterCommandClass( typeof( AdjustmentsEffectPropertyPresetCommand ) );
		commandRegistry.RegisterCommandClass( typeof( EffectPropertySetCommand ) );
		commandRegistry.RegisterCommandClass( typeof( PropertyChangedCommand ) );
		
		commandRegistry.RegisterCommandClass( typeof( DeleteAllClipMaskCommand ) );
		
		commandRegistry.RegisterCommandClass( typeof( CSequenceDeleteTracksCommand ) );
		commandRegistry.RegisterCommandClass( typeof( CSequenceMoveCopyTracksCommand ) );
		commandRegistry.RegisterCommandClass( typeof( CSequenceModifyTrackCommand ) );
		
		commandRegistry.RegisterCommandClass( typeof( ObjectSetNameCommand ) );
		commandRegistry.RegisterCommandClass( typeof( SetVideoFormatCommand ) );
		commandRegistry.RegisterCommandClass( typeof( SetAudioFormatCommand ) );
		commandRegistry.RegisterCommandClass( typeof( ObjectSetMetadataCommand ) );
		
		// Sequence move, gap, trim and mark-in/out commands. The same eleven classes are
		// unregistered in the same order in ShutDown.
		commandRegistry.RegisterCommandClass( typeof( SequenceMoveSelectedCommand ) );
		commandRegistry.RegisterCommandClass( typeof( SequenceCloseAllGapsCommand ) );
		commandRegistry.RegisterCommandClass( typeof( SequenceCloseGapsCommand ) );
		commandRegistry.RegisterCommandClass( typeof( SequenceDeleteAllCommand ) );
		commandRegistry.RegisterCommandClass( typeof( SequenceSetTrimPointCommand ) );
		commandRegistry.RegisterCommandClass( typeof( SequenceTrimCommand ) );
		commandRegistry.RegisterCommandClass( typeof( SequenceTrimSnapMonitorCommand ) );
		commandRegistry.RegisterCommandClass( typeof( SequenceClearTrimPointsCommand ) );
		commandRegistry.RegisterCommandClass( typeof( SequenceTrimNextMonitorPositionCommand ) );
		commandRegistry.RegisterCommandClass( typeof( SequenceSetTimelineMarkInOut ) );
		commandRegistry.RegisterCommandClass( typeof( SequenceSelectTransCommand ) );
		
		commandRegistry.RegisterCommandClass( typeof( CAddClipSceneCommand ) );
		commandRegistry.RegisterCommandClass( typeof( CMoveClipSceneCommand ) );
		commandRegistry.RegisterCommandClass( typeof( CDeleteClipScenesCommand ) );
		commandRegistry.RegisterCommandClass( typeof( CHideClipSceneCommand ) );
		commandRegistry.RegisterCommandClass( typeof( CRehideClipScenesCommand ) );
		commandRegistry.RegisterCommandClass( typeof( CToggleHiddenClipScenesCommand ) );
		
		commandRegistry.RegisterCommandClass( typeof( CAddEffectSceneCommand ) );
		commandRegistry.RegisterCommandClass( typeof( CMoveEffectSceneCommand ) );
		commandRegistry.RegisterCommandClass( typeof( CDeleteEffectSceneCommand ) );
		commandRegistry.RegisterCommandClass( typeof( CModifyEffectSceneCommand ) );
		
		commandRegistry.RegisterCommandClass( typeof( ObjectAddMarkerCommand ) );
		commandRegistry.RegisterCommandClass( typeof( ObjectRemoveMarkerCommand ) );
		commandRegistry.RegisterCommandClass( typeof( ObjectModifyMarkerCommand ) );
		commandRegistry.RegisterCommandClass( typeof( CSequenceClearRangeCommand ) );
		commandRegistry.RegisterCommandClass( typeof( CSequenceDeleteRangeCommand ) );
		
		commandRegistry.RegisterCommandClass( typeof( SequenceSpeedCommand ) );
		commandRegistry.RegisterCommandClass( typeof( SequenceTimeFreezeCommand ) );
		commandRegistry.RegisterCommandClass( typeof( SequenceDeleteTimeFreezeCommand ) );
		commandRegistry.RegisterCommandClass( typeof( CSequenceDeleteRangeGapsCommand ) );
		commandRegistry.RegisterCommandClass( typeof( CSequenceDisbandSelectedCommand ) );
		commandRegistry.RegisterCommandClass( typeof( CSequenceMoveRangeCommand ) );

        // MultiCamSDKCommand sits alone between the range commands and CSequenceSetRangeCommand.
        // ShutDown keeps it in the same position.
        commandRegistry.RegisterCommandClass( typeof( MultiCamSDKCommand ) );
		
		commandRegistry.RegisterCommandClass( typeof( CSequenceSetRangeCommand ) );
		commandRegistry.RegisterCommandClass( typeof( SequenceAdjustCommand ) );
		commandRegistry.RegisterCommandClass( typeof( SequenceSetClipCommand ) );
		commandRegistry.RegisterCommandClass( typeof( SequenceSetClipVectorColorBrushMaskCommand ) );
		
		commandRegistry.RegisterCommandClass( typeof( SequenceAdjustFadeCommand ) );
		commandRegistry.RegisterCommandClass( typeof( SequenceAdjustTransitionCommand ) );
		commandRegistry.RegisterCommandClass( typeof( SequenceSetTrackVolumeCommand ) );
		commandRegistry.RegisterCommandClass( typeof( SequenceTrackKnobCommand ) );
		commandRegistry.RegisterCommandClass( typeof( SequenceVolumeKeyframeCommand ) );

		
		commandRegistry.RegisterCommandClass( typeof( SourceSetVolumeCommand ) );
		commandRegistry.RegisterCommandClass( typeof( SourceSetClipInOutCommand ) );
        commandRegistry.RegisterCommandClass( typeof( MultiCamTrackCommand ) );
        commandRegistry.RegisterCommandClass( typeof( SourceSetRoutingCommand ) );
		commandRegistry.RegisterCommandClass( typeof( ResetSourceCorrectionsCommand ) );
		
		commandRegistry.RegisterCommandClass( typeof( SequenceSetIsEditCommand ) );
		commandRegistry.RegisterCommandClass( typeof( SequenceSetMainTrackCommand ) );
		commandRegistry.RegisterCommandClass( typeof( SequenceSetStoryTrackCommand ) );
		
		commandRegistry.RegisterCommandClass( typeof( SequenceTrackPanningDeleteAllCommand ) );
		commandRegistry.RegisterCommandClass( typeof( SequenceTrackPanningDeleteCommand ) );
		commandRegistry.RegisterCommandClass( typeof( SequenceTrackPanningBalanceCommand ) );
		commandRegistry.RegisterCommandClass( typeof( SequenceTrackPanningSetCommand ) );
		commandRegistry.RegisterCommandClass( typeof( SequenceTrackPanKnobCommand ) );
		
		commandRegistry.RegisterCommandClass( typeof( SequenceAddNarratorTrackCommand ) );
		commandRegistry.RegisterCommandClass( typeof( SequenceInsertNarrationCommand ) );
		commandRegistry.RegisterCommandClass( typeof( SequenceClipRollingCommand ) );

        commandRegistry.RegisterCommandClass( typeof( CSetSoundstageVariationCommand ) );
        commandRegistry.RegisterCommandClass( typeof( CSequenceSetSoundstageVariationCommand ) );
		
        commandRegistry.RegisterCommandClass( typeof( StorylineAddFilterCommand ) );
        commandRegistry.RegisterCommandClass( typeof( StorylineSelectionSetCommand ) );
        commandRegistry.RegisterCommandClass( typeof( StorylineSelectionMoveCommand ) );
        commandRegistry.RegisterCommandClass( typeof( StorylineSourceInsertCommand ) );

		// Smart commands, eight in all, matched by the eight UnRegisterCommandClass calls in
		// ShutDown's smart block.
		commandRegistry.RegisterCommandClass( typeof( SmartInsertCommand ) );
		commandRegistry.RegisterCommandClass( typeof( SmartDeleteCommand ) );
		commandRegistry.RegisterCommandClass( typeof( SmartSelectThemeCommand ) );			
		commandRegistry.RegisterCommandClass( typeof( SmartSetVideoSettingsCommand ) );			
		commandRegistry.RegisterCommandClass( typeof( SmartParameterCommand ) );
		commandRegistry.RegisterCommandClass( typeof( SmartInterpolationCommand ) );
		commandRegistry.RegisterCommandClass( typeof( SmartMoveCommand ) );
		commandRegistry.RegisterCommandClass( typeof( SmartClearContentCommand ) );

		commandRegistry.RegisterCommandClass( typeof( CMontageSetInputCommand ) );
		commandRegistry.RegisterCommandClass( typeof( CMontageClearInputCommand ) );
		commandRegistry.RegisterCommandClass( typeof( CMontageShiftInputCommand ) );
		commandRegistry.RegisterCommandClass( typeof( CMontageSetSectionsCommand ) );
		commandRegistry.RegisterCommandClass( typeof( CMontageMuteAudioInputCommand ) );
		commandRegistry.RegisterCommandClass( typeof( CMontageSetFiltersInputCommand ) );
		commandRegistry.RegisterCommandClass( typeof( CMontagePrepareForEditingCommand ) );

		commandRegistry.RegisterCommandClass( typeof( ExportInterpolationCommand ) );
		commandRegistry.RegisterCommandClass( typeof( ExportSelectTransformerCommand ) );
		commandRegistry.RegisterCommandClass( typeof( ExportSelectMarkInOutCommand ) );
		commandRegistry.RegisterCommandClass( typeof( ExportApplyPresetCommand ) );
		commandRegistry.RegisterCommandClass( typeof( ExportApplyParameterSetCommand ) );
		
		// Selection and paste commands. ShutDown unregisters the same six but lists
		// PasteToMontageInputCommand first.
		commandRegistry.RegisterCommandClass( typeof( CSequenceSelectMediaCommand ) );
		commandRegistry.RegisterCommandClass( typeof( PasteToSequenceCommand ) );
		commandRegistry.RegisterCommandClass( typeof( PasteToTrackPositionCommand ) );
		commandRegistry.RegisterCommandClass( typeof( AttributesPasteCommand ) );
		commandRegistry.RegisterCommandClass( typeof( PasteToStorylineCommand ) );
		commandRegistry.RegisterCommandClass( typeof( PasteToMontageInputCommand ) );
		
		commandRegistry.RegisterCommandClass( typeof( SequenceSetTransitionDurationCommand ) );
		commandRegistry.RegisterCommandClass( typeof( SequenceSetTransitionCommand ) );
		commandRegistry.RegisterCommandClass( typeof( SequenceRippleTransitionCommand ) );
		commandRegistry.RegisterCommandClass( typeof( SequenceRemoveTransitionCommand ) );

		// From here to SetProjectNoteCommand, one block mixes titles, external track effects,
		// MultiCam XML, motion tracking, split graphs, panorama, panel sources, clip masks, static
		// sources and chapter markers. ShutDown spreads the matching unregistrations differently.
		// For instance, it unregisters the chapter marker commands right after
		// CSetInitialDataCommand, while here they are registered after the static source commands.
		commandRegistry.RegisterCommandClass( typeof( PrepareTitleCommand ) );
		commandRegistry.RegisterCommandClass( typeof( CSetSequenceTitleDurationTitleCommand ) );
		commandRegistry.RegisterCommandClass( typeof( ActivateTrackExternEffectCommand ) );
		commandRegistry.RegisterCommandClass( typeof( AddTrackExternEffectCommand ) );
		commandRegistry.RegisterCommandClass( typeof( DeleteTrackExternEffectCommand ) );
		commandRegistry.RegisterCommandClass( typeof( SequenceSaveToMultiCamXMLCommand ) );
		commandRegistry.RegisterCommandClass( typeof( SequenceLoadFromMultiCamXMLCommand ) );
		commandRegistry.RegisterCommandClass( typeof( SequenceReplaceClipCommand ) );
		commandRegistry.RegisterCommandClass( typeof( SequenceRefreshTripleScoopMusicCommand ) );
		commandRegistry.RegisterCommandClass( typeof( SequenceRefreshTrackAllCommand ) );
        commandRegistry.RegisterCommandClass( typeof( CSequenceAddMotionTrackClipCommand ) );
		commandRegistry.RegisterCommandClass( typeof( MaskFunctionCommand ) );
		commandRegistry.RegisterCommandClass( typeof( MotionTrackEffectUpdateCommand ) );
		commandRegistry.RegisterCommandClass( typeof( MotionTrackEffectAddCommand ) );
		commandRegistry.RegisterCommandClass( typeof( MotionTrackEffectRemoveCommand ) );
		commandRegistry.RegisterCommandClass( typeof( AddSplitGraphCommand ) );
		commandRegistry.RegisterCommandClass( typeof( SplitGraphSelectCommand ) );
		commandRegistry.RegisterCommandClass( typeof( DeleteSplitGraphCommand ) );
		commandRegistry.RegisterCommandClass( typeof( MotifySplitGraphCommand ) );
		commandRegistry.RegisterCommandClass( typeof( ReplaceWithPlaceHolderCommand ) );
		commandRegistry.RegisterCommandClass( typeof( ReCalcSplitGraphCommand ) );
		commandRegistry.RegisterCommandClass( typeof( MontageTemplateResetTrackCommand ) );
		commandRegistry.RegisterCommandClass( typeof( RefreshDocumentByTemplateGraphCommand ) );
		commandRegistry.RegisterCommandClass( typeof( SplitGraphKeyFrameCommand ) );
		commandRegistry.RegisterCommandClass( typeof( LinkContentOpacityWithSplitShapeCommand ) );
		commandRegistry.RegisterCommandClass( typeof( SyncPipWithSplitShapeCommand ) );
		commandRegistry.RegisterCommandClass( typeof( SetMotionTrackPathCommand ) );
		commandRegistry.RegisterCommandClass( typeof( ResetDocumentDurationCommand ) );
		commandRegistry.RegisterCommandClass( typeof( ModifyAllSplitGraphBorderProperty ) );
		commandRegistry.RegisterCommandClass( typeof( SetTrackRangeCommand ) );
		commandRegistry.RegisterCommandClass( typeof(ReSetNumberStateCommand ) );

		commandRegistry.RegisterCommandClass( typeof( PanoramaAddEffect ) );
		commandRegistry.RegisterCommandClass( typeof( PanoramaInterpolationCommand ) );
		commandRegistry.RegisterCommandClass( typeof( PanoramaDelectEffectCommand ) );
		commandRegistry.RegisterCommandClass( typeof( PanoramaPropertySetCommand) );
		commandRegistry.RegisterCommandClass(typeof(CSetInitialDataCommand));
		commandRegistry.RegisterCommandClass(typeof(SequenceAddLUTCommand));
		commandRegistry.RegisterCommandClass(typeof(SetExportStateCommand));
		commandRegistry.RegisterCommandClass(typeof(SequenceEffectTrackCommand));
		// Panel source commands are split into two runs. Add through ResetShapes come here, and
		// SetType, SetFunctionType and SetMarkInOut follow after the mask sign command. ShutDown
		// keeps the same split.
		commandRegistry.RegisterCommandClass(typeof(SequencePanelSourceCommand_Add));
		commandRegistry.RegisterCommandClass(typeof(SequencePanelSourceCommand_Delete));
		commandRegistry.RegisterCommandClass(typeof(SequencePanelSourceCommand_Replace));
		commandRegistry.RegisterCommandClass(typeof(SequencePanelSourceCommand_ModifyProeprty));
		commandRegistry.RegisterCommandClass(typeof(SequencePanelSourceCommand_ResetShapes));
        commandRegistry.RegisterCommandClass(typeof(SequenceAddEffectClipTrackCommand));
        commandRegistry.RegisterCommandClass(typeof(SequenceSetMaskCreateSignCommand));
		commandRegistry.RegisterCommandClass(typeof(SequencePanelSourceCommand_SetType));
		commandRegistry.RegisterCommandClass(typeof(SequencePanelSourceCommand_SetFunctionType));
		commandRegistry.RegisterCommandClass(typeof(SequencePanelSourceCommand_SetMarkInOut));
		commandRegistry.RegisterCommandClass(typeof(SequenceAddClipMaskCommand));
		commandRegistry.RegisterCommandClass(typeof(SequenceSelectClipMask));
		commandRegistry.RegisterCommandClass(typeof(SequenceDeleteClipMask));
		commandRegistry.RegisterCommandClass(typeof(SequenceMoveClipMask));
        commandRegistry.RegisterCommandClass(typeof(SequenceLoadTrackMaskCommand));
        commandRegistry.RegisterCommandClass(typeof(SequenceSaveTrackMaskCommand));
        commandRegistry.RegisterCommandClass(typeof(SequenceLoadClipMaskCommand));
        commandRegistry.RegisterCommandClass(typeof(SequenceSaveClipMaskCommand));
        // Static source commands. In ShutDown these three are the last entries before the titler
        // block.
        commandRegistry.RegisterCommandClass(typeof(SequenceAddStaticSource));
        commandRegistry.RegisterCommandClass(typeof(SequenceReplaceStaticSource));
        commandRegistry.RegisterCommandClass(typeof(SequenceDeleteStaticSource));
        commandRegistry.RegisterCommandClass(typeof(AddChapterMarkerCommand));
        commandRegistry.RegisterCommandClass(typeof(DeleteChapterMarkerCommand));
        commandRegistry.RegisterCommandClass(typeof(MoveChapterMarkerCommand));
        commandRegistry.RegisterCommandClass(typeof(SelectChapterMarkerCommand));
        commandRegistry.RegisterCommandClass(typeof(MotifyChapterMarkerNameCommand));
        commandRegistry.RegisterCommandClass(typeof(SequenceInsertMorphingTransitionCommand));
		commandRegistry.RegisterCommandClass(typeof(ApplyTrackTransparencyCommand));
		commandRegistry.RegisterCommandClass(typeof(DeleteTrackTransparencyCommand));
		commandRegistry.RegisterCommandClass(typeof(SetProjectNoteCommand));

		//Titler
		commandRegistry.RegisterCommandClass( typeof( CSelectRegionTitleCommand ) );

		// Title editor commands, continuing from CSelectRegionTitleCommand above, one per line
		// with blank lines between them. ShutDown's titler block lists these classes in the same
		// order, from CSelectRegionTitleCommand through CTitleLoadCommand.
		commandRegistry.RegisterCommandClass(typeof(CSelectObjectsTitleCommand));

		commandRegistry.RegisterCommandClass(typeof(CClearObjectSelectionTitleCommand));

		commandRegistry.RegisterCommandClass(typeof(CSetObjectVisibilityTitleCommand));

		commandRegistry.RegisterCommandClass(typeof(CDuplicateObjectTitleCommand));

		commandRegistry.RegisterCommandClass(typeof(CDestroyObjectsTitleCommand));

		commandRegistry.RegisterCommandClass(typeof(COrderObjectTitleCommand));

		commandRegistry.RegisterCommandClass(typeof(CReconnectObjectTitleCommand));

		commandRegistry.RegisterCommandClass(typeof(CReplaceObjectTitleCommand));

		commandRegistry.RegisterCommandClass(typeof(CAdjustObjectTitleCommand));

		commandRegistry.RegisterCommandClass(typeof(CMoveObjectTitleCommand));

		commandRegistry.RegisterCommandClass(typeof(CSetParameterTitleCommand));
		commandRegistry.RegisterCommandClass(typeof(CSetBoolParameterSceneCommand));
		commandRegistry.RegisterCommandClass(typeof(CSetDoubleParameterSceneCommand));

		commandRegistry.RegisterCommandClass(typeof(CGroupObjectsTitleCommand));

		commandRegistry.RegisterCommandClass(typeof(CUngroupObjectsTitleCommand));

		commandRegistry.RegisterCommandClass(typeof(CRegroupObjectsTitleCommand));

		commandRegistry.RegisterCommandClass(typeof(CAlignObjectsTitleCommand));

		commandRegistry.RegisterCommandClass(typeof(CSpaceObjectsTitleCommand));

		commandRegistry.RegisterCommandClass(typeof(CPositionObjectsTitleCommand));

		commandRegistry.RegisterCommandClass(typeof(CCreateTextLayerTitleCommand));
		
		commandRegistry.RegisterCommandClass(typeof(CDeleteInTextLayerTitleCommand));
		
		commandRegistry.RegisterCommandClass(typeof(CEnterTextEditModeTitleCommand));
		
		commandRegistry.RegisterCommandClass(typeof(CInsertStringIntoTextLayerTitleCommand));
		
		commandRegistry.RegisterCommandClass(typeof(CEditTextLayerTextTitleCommand));
		
		commandRegistry.RegisterCommandClass(typeof(CSetTextLayerFontTitleCommand));
		
		commandRegistry.RegisterCommandClass(typeof(CMoveTextLayerCursorTitleCommand));
		
		commandRegistry.RegisterCommandClass(typeof(CSelectTextLayerTextTitleCommand));
		
		commandRegistry.RegisterCommandClass(typeof(CSelectTextLayerWordTitleCommand));

		commandRegistry.RegisterCommandClass(typeof(CSelectTextLayerLineTitleCommand));
		
		commandRegistry.RegisterCommandClass(typeof(CSetTextLayerAlignmentCommand));
		
		commandRegistry.RegisterCommandClass(typeof(CSetTextLayerFlowCommand));

		commandRegistry.RegisterCommandClass(typeof(CCreateMediaLayersTitleCommand));

		commandRegistry.RegisterCommandClass(typeof(CCreateShapeLayersWithMediaTitleCommand));

		commandRegistry.RegisterCommandClass(typeof(CCreateShapeLayerTitleCommand));

		commandRegistry.RegisterCommandClass(typeof(CSetLayerTimesTitleCommand));

		commandRegistry.RegisterCommandClass(typeof(CAddMotionTitleCommand));

		commandRegistry.RegisterCommandClass(typeof(CDeleteMotionTitleCommand));

		commandRegistry.RegisterCommandClass(typeof(CApplyLookTitleCommand));

		commandRegistry.RegisterCommandClass(typeof(CUpdateFillColorDetailTitleCommand));

		commandRegistry.RegisterCommandClass(typeof(CUpdateFillGradientDetailTitleCommand));

		commandRegistry.RegisterCommandClass(typeof(CUpdateFillImageDetailTitleCommand));

		commandRegistry.RegisterCommandClass(typeof(CUpdateDetailTitleCommand));

		commandRegistry.RegisterCommandClass(typeof(CDetailSetKeyframeEnabledCommand));

		commandRegistry.RegisterCommandClass(typeof(CDetailDeleteKeyframeCommand));

		commandRegistry.RegisterCommandClass(typeof(CDeleteDetailTitleCommand));

		commandRegistry.RegisterCommandClass(typeof(CReorderDetailTitleCommand));

		commandRegistry.RegisterCommandClass(typeof(CAddDetailTitleCommand));

		commandRegistry.RegisterCommandClass(typeof(CSaveLookTitleCommand));

		commandRegistry.RegisterCommandClass(typeof(CDeleteBackgroundTitleCommand));

		commandRegistry.RegisterCommandClass(typeof(CSetBackgroundWithColorTitleCommand));

		commandRegistry.RegisterCommandClass(typeof(CSetBackgroundWithGradientTitleCommand));

		commandRegistry.RegisterCommandClass(typeof(CSetBackgroundWithMediaTitleCommand));

		commandRegistry.RegisterCommandClass(typeof(CSetBackgroundOpacityTitleCommand));

		commandRegistry.RegisterCommandClass(typeof(CSetBackgroundAudioTitleCommand));

		commandRegistry.RegisterCommandClass(typeof(CRemoveBackgroundAudioTitleCommand));

		commandRegistry.RegisterCommandClass(typeof(CSetBackgroundAudioFadeDurationTitleCommand));

		commandRegistry.RegisterCommandClass(typeof(CSetDurationTitleCommand));

		commandRegistry.RegisterCommandClass(typeof(CApplyImageToFaceDetailTitleCommand));

		commandRegistry.RegisterCommandClass(typeof(CSetBackgroundFitModeTitleCommand));

		commandRegistry.RegisterCommandClass(typeof(CSetBackgroundLumaKeyerTitleCommand));

		commandRegistry.RegisterCommandClass(typeof(CSetRotateTitleCommand));

		commandRegistry.RegisterCommandClass(typeof(CSetBackgroundVideoMarkInTitleCommand));

		commandRegistry.RegisterCommandClass(typeof(CSetFillVideoMarkInTitleCommand));

		// Commands that act on DVD buttons inside a title. They are kept in the titler block, not
		// with the DVD bucket and menu commands further down.
		commandRegistry.RegisterCommandClass(typeof(CCreateDVDButtonFromSelectionTitleCommand));

		commandRegistry.RegisterCommandClass(typeof(CRemoveDVDButtonFromSelectionTitleCommand));

		commandRegistry.RegisterCommandClass(typeof(CSetDVDButtonTypeFromSelectionTitleCommand));

		commandRegistry.RegisterCommandClass(typeof(CSetDVDButtonHighlightFromSelectionTitleCommand));
		
		commandRegistry.RegisterCommandClass(typeof(CSetDVDButtonAsDefaultFromSelectionTitleCommand));
		
		commandRegistry.RegisterCommandClass(typeof(CSetDVDButtonAsAutoPlayFromSelectionTitleCommand));
		
		commandRegistry.RegisterCommandClass(typeof(CSetDVDButtonStillThumbnailFromSelectionTitleCommand));
		
		commandRegistry.RegisterCommandClass(typeof(CSetDVDButtonColorsTitleCommand));

		commandRegistry.RegisterCommandClass(typeof(CCreateDVDButtonLayersTitleCommand));

		commandRegistry.RegisterCommandClass(typeof(CPasteXMLDataTitleCommand));

		commandRegistry.RegisterCommandClass(typeof(CAdjustSelectionRectangleTitleCommand));

		commandRegistry.RegisterCommandClass(typeof(CSetObjectMotionParametersCommand));

		commandRegistry.RegisterCommandClass(typeof(CSetObjectMotionParameterKeyframeEnableCommand));

		commandRegistry.RegisterCommandClass(typeof(CAddMotion3DCommand));

		commandRegistry.RegisterCommandClass(typeof(CAddMotionCommand));

		commandRegistry.RegisterCommandClass(typeof(CMotion3DIndexSelectCommand));

		commandRegistry.RegisterCommandClass(typeof(CMotion3DIndexSelectTypeCommand));

		commandRegistry.RegisterCommandClass(typeof(CTitlerOperatorCommand));

		commandRegistry.RegisterCommandClass(typeof(CTitlerMotionOperatorCommand));

		commandRegistry.RegisterCommandClass(typeof(CTitlerGeneralOperatorCommand));

		commandRegistry.RegisterCommandClass(typeof(CTitlerSetFlatCommand));

		commandRegistry.RegisterCommandClass(typeof(CTitleSetKeyframeGroupIDCommand));

		commandRegistry.RegisterCommandClass(typeof(CTitleLoadCommand));
		
		//DVD
		commandRegistry.RegisterCommandClass(typeof(CDVDBucketAddClipsCommand));
		// DVD bucket commands, starting with CDVDBucketAddClipsCommand above. ShutDown's DVD block
		// lists the same eleven classes in the same order.
		commandRegistry.RegisterCommandClass(typeof(CDVDBucketMoveSelectedClipsCommand));
		commandRegistry.RegisterCommandClass(typeof(CDVDBucketAnchorSetCommand));
		commandRegistry.RegisterCommandClass(typeof(CDVDBucketClipsDeleteSelectedCommand));
		commandRegistry.RegisterCommandClass(typeof(CDVDBucketClipSelectRegionCommand));
		commandRegistry.RegisterCommandClass(typeof(CDVDBucketClipsSelectCommand));
		commandRegistry.RegisterCommandClass(typeof(CDVDBucketAnchorMoveCommand));
		commandRegistry.RegisterCommandClass(typeof(CDVDBucketAnchorsLockCommand));
		commandRegistry.RegisterCommandClass(typeof(CDVDBucketAnchorSelectCommand));
		commandRegistry.RegisterCommandClass(typeof(CDVDBucketAnchorsDeleteCommand));
		commandRegistry.RegisterCommandClass(typeof(CDVDBucketChaptersDeleteCommand));
		
		// Project XML Commands
		commandRegistry.RegisterCommandClass(typeof(CDVDAddItemsCommand));
		// Project XML commands for DVD items, links, program chains and menu templates, starting
		// with CDVDAddItemsCommand above. ShutDown unregisters these and the menu commands that
		// follow in the same order.
		commandRegistry.RegisterCommandClass(typeof(CDVDMenuAddPageCommand));
		commandRegistry.RegisterCommandClass(typeof(CDVDLinkNewItemsCommand));
		commandRegistry.RegisterCommandClass(typeof(CDVDLinkAnchorToLayerCommand));
		commandRegistry.RegisterCommandClass(typeof(CDVDLinkButtonToPositionCommand));
		commandRegistry.RegisterCommandClass(typeof(CDVDLinkButtonToMenuCommand));
		commandRegistry.RegisterCommandClass(typeof(CDVDLinkDeleteCommand));
		commandRegistry.RegisterCommandClass(typeof(CDVDProgramChainDeleteCommand));
		commandRegistry.RegisterCommandClass(typeof(CDVDSetProgramChainReturnCommand));
		commandRegistry.RegisterCommandClass(typeof(CDVDSetMenuTemplateCommand));
		
		commandRegistry.RegisterCommandClass(typeof(CDVDSelectMenuCommand));
		commandRegistry.RegisterCommandClass(typeof(CDVDProgramChainSelectCommand));
		commandRegistry.RegisterCommandClass(typeof(CDVDMenuMoveCommand));
		commandRegistry.RegisterCommandClass(typeof(CDVDMenuSelectButtonCommand));
		commandRegistry.RegisterCommandClass(typeof(CDVDMenuSetButtonThumbnailCommand));
		commandRegistry.RegisterCommandClass(typeof(CDVDCreateLinkToAnchorCommand));
		commandRegistry.RegisterCommandClass(typeof(CDVDCreateLinkToMenuCommand));
		commandRegistry.RegisterCommandClass(typeof(CDVDCreateLinkToPositionCommand));
		commandRegistry.RegisterCommandClass(typeof(CDVDChangeLinkToAnchorCommand));
		commandRegistry.RegisterCommandClass(typeof(CDVDChangeLinkToMenuCommand));
		commandRegistry.RegisterCommandClass(typeof(CDVDChangeLinkToPositionCommand));
		commandRegistry.RegisterCommandClass(typeof(CDVDChangeLinkOriginCommand));
		commandRegistry.RegisterCommandClass(typeof(CDVDDeleteItemsCommand));
		commandRegistry.RegisterCommandClass(typeof(CDVDAdjustProgramCommand));
		commandRegistry.RegisterCommandClass(typeof(CDVDDeleteReturnCommand));
		commandRegistry.RegisterCommandClass(typeof(CDVDPopulateSceneSelectionCommand));
		
		// Last command classes registered. If anything fails below, every command above stays
		// registered.
		commandRegistry.RegisterCommandClass(typeof(CDVDMenuActivateNextPreviousButtonCommand));
		commandRegistry.RegisterCommandClass(typeof(CDVDMenuSetSceneLinkingModeCommand));
		commandRegistry.RegisterCommandClass(typeof(CDVDMenuSortCommand));
		commandRegistry.RegisterCommandClass(typeof(CDVDMenusConnectCommand));
		commandRegistry.RegisterCommandClass(typeof(CDVDMenuInsertLinkCommand));
		commandRegistry.RegisterCommandClass(typeof(CDVDMenuSetButtonNameCommand));
		
		// The caches come from the static Caches class, not from PublicInterface. All three are
		// checked before any generator is registered, so if one is missing, no generator is
		// attached to any cache.
		IThumbnailCache thumbnailCache2 = Caches.ThumbnailCache;
        if (thumbnailCache2 == null)
        {
            return Error.InterfaceNotFound;
        }
        // One CompileClipCreator is shared by both thumbnail generators, the ICompile one built
        // here and the URI one built just below. The waveform generator gets its own
        // WaveformCompileClipCreator.
        ICompileClipCreator compileClipCreator = new CompileClipCreator();
        ThumbnailGenerator_ICompile iCompileGenerator = new ThumbnailGenerator_ICompile(compileClipCreator);
		if ( iCompileGenerator == null )
		{
			return Error.InitError;
		}
        ThumbnailGenerator_URI Generator_URI = new ThumbnailGenerator_URI(compileClipCreator);
        ICache audiosamplecache = Caches.AudioSampleCache;		

		if ( audiosamplecache == null )
		{
			return Error.InterfaceNotFound;
		}
		IWaveformCache waveformcache = Caches.WaveformCache;		
		// A missing waveform cache gives InitError, not the InterfaceNotFound returned for a
		// missing thumbnail or audio sample cache. Callers that compare error codes see a
		// different result for this case.
		if (waveformcache == null)
		{
			return Error.InitError;
        }

        // Built after the waveform cache check, unlike the thumbnail generators, which are
        // constructed before the audio sample and waveform checks. If those checks fail, the
        // thumbnail generators already built are dropped without being registered.
        WaveformCompileClipCreator compileClipCreator2 = new WaveformCompileClipCreator();
        WaveformGenerator compileGenerator = new WaveformGenerator(compileClipCreator2);
        // Each generator is registered under the info type given as its type argument:
        // ThumbnailInfo_ICompile to the ICompile generator, ThumbnailInfo_URI to the URI
        // generator, and WaveFormInfo_ICompile to the waveform generator. These three calls run
        // only after every cache check has passed.
        thumbnailCache2.RegisterGenerator<ThumbnailInfo_ICompile>(iCompileGenerator);
        thumbnailCache2.RegisterGenerator<ThumbnailInfo_URI>(Generator_URI);
		waveformcache.RegisterGenerator<WaveFormInfo_ICompile>(compileGenerator);

		// Started after all command and cache setup. ShutDown stops it with
		// NotificationManager.ShutdownNotify.
		NotificationManager.InitializeNotify();

		// The handlers are static methods on NGEBase, subscribed with += on the system interface
		// fetched at the start of Init. They are the last setup step, so a failure at any earlier
		// check leaves them unsubscribed.
		os2kSystem.SystemStarted += new EventHandler<EventArgs>(NGEBase.OnSystemStarted);
		os2kSystem.SystemShuttedDown += new EventHandler<EventArgs>(NGEBase.OnSystemShutdown);

		// Reached only when every check above has passed.
		return Error.NoError;
	}
	
	/// <summary>
	/// Marks the instance as ready so that Init can proceed past its guard. Only the flag changes,
	/// and the call always returns NoError.
	/// </summary>
	public override Error PreInit( Guid id )
	{
		_isPreInit = true;
        return Error.NoError;
	}
	
	/// <summary>
	/// Tears down in three phases. It registers a creator with the object factory and republishes
	/// the document manager, then unregisters command classes, then shuts down the subsystems Init
	/// started. It checks neither _isPreInit nor whether Init succeeded, so it runs the same way
	/// after a failed Init.
	/// </summary>
	public override Error ShutDown()
	{

        // A null factory ends ShutDown with InitError before any command is unregistered or any
        // subsystem is stopped.
        vfRTObjectFactory vfObjectFactory = vfRTObjectFactory.Instance();
		if (null == vfObjectFactory)
		{
			return Error.InitError;
		}

        // The same call as in Init, with another new DefvfRTObjectCreator. It runs before the
        // command registry is checked.
        vfObjectFactory.RegisterObjectCreator(new DefvfRTObjectCreator());

		// IDocumentManager is published again, using the same DocumentManager.Instance() call as
		// Init.
		PublicInterface.Publish<IDocumentManager>((IDocumentManager)DocumentManager.Instance());

		ICommandRegistry	commandRegistry		= PublicInterface.Get<ICommandRegistry>();

		// A missing registry returns InterfaceNotFound here. That also skips Fx_Main.DeInit, the
		// Unregister calls and the singleton shutdowns at the end of the method.
		if ( commandRegistry == null )
		{
			return Error.InterfaceNotFound;
		}

		
		
		
		// Unregistration by Type, grouped much like the registrations in Init. Both lists are kept
		// by hand, so a command added to Init needs its own UnRegisterCommandClass call here to be
		// removed at shutdown.
		commandRegistry.UnRegisterCommandClass( typeof( SequenceInsertCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( SequenceStuffInsertCommand ) );
        commandRegistry.UnRegisterCommandClass( typeof( SequenceInsertGroupProjectCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( SequenceAudioDuckingCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( SequenceCheckClipVolumeKeyExistCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( SequenceInsertTransitionCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( SequenceSliceCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( COpenDocumentCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( SequenceStopMotionInsertFrame ) );
		commandRegistry.UnRegisterCommandClass( typeof( SequenceStopMotionDeleteFrame ) );
		commandRegistry.UnRegisterCommandClass( typeof( SequenceStopMotionSetImageDuration ) );
		commandRegistry.UnRegisterCommandClass( typeof( SequenceStopMotionReplaceClip ) );
		commandRegistry.UnRegisterCommandClass( typeof( SequenceStopMotionDealCropCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( SequenceStopMotionSmoothCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( CCloseDocumentCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( CSaveDocumentCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( CDeleteDocumentCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( CSequenceSetFocusCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( CSequenceSelectCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( SequenceSelectionClearCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( SequenceSelectionSetDurationCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( CSequenceDeleteSelectedCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( CSequenceInsertTrackCommand ) );
		
		// Clip effect block, matching Init's clip effect block in content and order.
		commandRegistry.UnRegisterCommandClass( typeof( ResetAllClipEffectCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( AddDefaultClipEffectCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( AddParameterClipEffectCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( DeleteClipEffectCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( MoveClipEffectCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( ActiavteClipEffectCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( ActivateAllClipEffectCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( AddDefaultCorrectionsCommand ) );

		commandRegistry.UnRegisterCommandClass( typeof( ResetAllTrackEffectCommand ) );

		commandRegistry.UnRegisterCommandClass( typeof( SetFormatterModesCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( FormatterPropertySetCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( FormatterPropertyInterpolationModeCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( FormatterPropertyPresetCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( FormatterPropertyParameterCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( FormatterInterpolationCommand ) );

		commandRegistry.UnRegisterCommandClass( typeof( CClipSpeedDeleteCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( CClipSpeedSetModeCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( CClipSpeedSetOptionsCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( CClipSpeedSetSpeedCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( CClipSpeedApplyEffectCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( CRoutingCommand ) );
		
		commandRegistry.UnRegisterCommandClass( typeof( AddTrackEffectCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( SetTrackEffectCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( AddParameterTrackEffectCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( DeleteTrackEffectCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( MoveTrackEffectCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( ActivateTrackEffectCommand ) );

		// DeleteAllClipMaskCommand is unregistered in the middle of the track effect commands
		// here, while Init registers it on its own after them.
		commandRegistry.UnRegisterCommandClass( typeof( DeleteAllClipMaskCommand ) );

		commandRegistry.UnRegisterCommandClass( typeof( ActivateAllTrackEffectCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( EffectInterpolationCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( EffectPropertyParameterCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( EffectPropertyPresetCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( AdjustmentsEffectPropertyPresetCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( EffectPropertySetCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( PropertyChangedCommand ) );
		
		commandRegistry.UnRegisterCommandClass( typeof( CSequenceDeleteTracksCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( CSequenceMoveCopyTracksCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( CSequenceModifyTrackCommand ) );
		
		commandRegistry.UnRegisterCommandClass( typeof( ObjectSetNameCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( SetVideoFormatCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( SetAudioFormatCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( ObjectSetMetadataCommand ) );
		
		commandRegistry.UnRegisterCommandClass( typeof( SequenceMoveSelectedCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( SequenceCloseAllGapsCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( SequenceCloseGapsCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( SequenceDeleteAllCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( SequenceSetTrimPointCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( SequenceTrimCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( SequenceTrimSnapMonitorCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( SequenceClearTrimPointsCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( SequenceTrimNextMonitorPositionCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( SequenceSetTimelineMarkInOut ) );
		commandRegistry.UnRegisterCommandClass( typeof( SequenceSelectTransCommand ) );
		
		commandRegistry.UnRegisterCommandClass( typeof( CAddClipSceneCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( CMoveClipSceneCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( CDeleteClipScenesCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( CHideClipSceneCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( CRehideClipScenesCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( CToggleHiddenClipScenesCommand ) );
		
		commandRegistry.UnRegisterCommandClass( typeof( CAddEffectSceneCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( CMoveEffectSceneCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( CDeleteEffectSceneCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( CModifyEffectSceneCommand ) );
		
		commandRegistry.UnRegisterCommandClass( typeof( ObjectAddMarkerCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( ObjectRemoveMarkerCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( ObjectModifyMarkerCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( CSequenceClearRangeCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( CSequenceDeleteRangeCommand ) );
		
		commandRegistry.UnRegisterCommandClass( typeof( SequenceSpeedCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( SequenceTimeFreezeCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( SequenceDeleteTimeFreezeCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( CSequenceDeleteRangeGapsCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( CSequenceDisbandSelectedCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( CSequenceMoveRangeCommand ) );

        commandRegistry.UnRegisterCommandClass( typeof( MultiCamSDKCommand ) );
		
		commandRegistry.UnRegisterCommandClass( typeof( CSequenceSetRangeCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( SequenceAdjustCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( SequenceSetClipCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( SequenceSetClipVectorColorBrushMaskCommand ) );
		
		commandRegistry.UnRegisterCommandClass( typeof( SequenceAdjustFadeCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( SequenceAdjustTransitionCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( SequenceSetTrackVolumeCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( SequenceTrackKnobCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( SequenceVolumeKeyframeCommand ) );
		
		commandRegistry.UnRegisterCommandClass( typeof( SourceSetVolumeCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( SourceSetClipInOutCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( SourceSetRoutingCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( MultiCamTrackCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( ResetSourceCorrectionsCommand ) );
		
		commandRegistry.UnRegisterCommandClass( typeof( SequenceSetIsEditCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( SequenceSetMainTrackCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( SequenceSetStoryTrackCommand ) );
		
		commandRegistry.UnRegisterCommandClass( typeof( SequenceTrackPanningDeleteAllCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( SequenceTrackPanningDeleteCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( SequenceTrackPanningBalanceCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( SequenceTrackPanningSetCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( SequenceTrackPanKnobCommand ) );
		
		commandRegistry.UnRegisterCommandClass( typeof( SequenceAddNarratorTrackCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( SequenceInsertNarrationCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( SequenceClipRollingCommand ) );
		
		commandRegistry.UnRegisterCommandClass( typeof( StorylineAddFilterCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( StorylineSelectionSetCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( StorylineSelectionMoveCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( StorylineSourceInsertCommand ) );

		commandRegistry.UnRegisterCommandClass( typeof( CSetSoundstageVariationCommand ) );


		commandRegistry.UnRegisterCommandClass( typeof( SmartInsertCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( SmartDeleteCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( SmartSelectThemeCommand ) );			
		commandRegistry.UnRegisterCommandClass( typeof( SmartSetVideoSettingsCommand ) );			
		commandRegistry.UnRegisterCommandClass( typeof( SmartParameterCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( SmartInterpolationCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( SmartMoveCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( SmartClearContentCommand ) );

		commandRegistry.UnRegisterCommandClass( typeof( CMontageSetInputCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( CMontageClearInputCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( CMontageShiftInputCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( CMontageSetSectionsCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( CMontageMuteAudioInputCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( CMontageSetFiltersInputCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( CMontagePrepareForEditingCommand ) );

		commandRegistry.UnRegisterCommandClass( typeof( ExportInterpolationCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( ExportSelectTransformerCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( ExportSelectMarkInOutCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( ExportApplyPresetCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( ExportApplyParameterSetCommand ) );
		
		commandRegistry.UnRegisterCommandClass( typeof( CSequenceSelectMediaCommand ) );
		// PasteToMontageInputCommand is listed first here, though Init registers it last among the
		// paste commands.
		commandRegistry.UnRegisterCommandClass( typeof( PasteToMontageInputCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( PasteToSequenceCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( PasteToTrackPositionCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( AttributesPasteCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( PasteToStorylineCommand ) );

		commandRegistry.UnRegisterCommandClass( typeof( SequenceSetTransitionDurationCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( SequenceSetTransitionCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( SequenceRippleTransitionCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( SequenceRemoveTransitionCommand ) );

		commandRegistry.UnRegisterCommandClass( typeof( PrepareTitleCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( ActivateTrackExternEffectCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( AddTrackExternEffectCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( DeleteTrackExternEffectCommand ) );

		commandRegistry.UnRegisterCommandClass( typeof( SequenceSaveToMultiCamXMLCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( SequenceLoadFromMultiCamXMLCommand ) );
        commandRegistry.UnRegisterCommandClass( typeof( SequenceReplaceClipCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( SequenceRefreshTripleScoopMusicCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( SequenceRefreshTrackAllCommand ) );
        commandRegistry.UnRegisterCommandClass( typeof( CSequenceAddMotionTrackClipCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( MaskFunctionCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( MotionTrackEffectUpdateCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( MotionTrackEffectAddCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( MotionTrackEffectRemoveCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( AddSplitGraphCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( SplitGraphSelectCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( MotifySplitGraphCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( DeleteSplitGraphCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( ReplaceWithPlaceHolderCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( ReCalcSplitGraphCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( MontageTemplateResetTrackCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( RefreshDocumentByTemplateGraphCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( SplitGraphKeyFrameCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( LinkContentOpacityWithSplitShapeCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( SyncPipWithSplitShapeCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( SetMotionTrackPathCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( ResetDocumentDurationCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( ModifyAllSplitGraphBorderProperty ) );
		commandRegistry.UnRegisterCommandClass( typeof( SetTrackRangeCommand ) );
		commandRegistry.UnRegisterCommandClass(typeof(ReSetNumberStateCommand));

		commandRegistry.UnRegisterCommandClass( typeof( PanoramaAddEffect ) );
		commandRegistry.UnRegisterCommandClass( typeof( PanoramaInterpolationCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( PanoramaDelectEffectCommand ) );
		commandRegistry.UnRegisterCommandClass( typeof( PanoramaPropertySetCommand) );
		commandRegistry.UnRegisterCommandClass(typeof(CSetInitialDataCommand));
		// Chapter marker commands are unregistered here, after CSetInitialDataCommand, while Init
		// registers them after the static source commands.
		commandRegistry.UnRegisterCommandClass(typeof(AddChapterMarkerCommand));
		commandRegistry.UnRegisterCommandClass(typeof(DeleteChapterMarkerCommand));
		commandRegistry.UnRegisterCommandClass(typeof(MoveChapterMarkerCommand));
		commandRegistry.UnRegisterCommandClass(typeof(SelectChapterMarkerCommand));
		commandRegistry.UnRegisterCommandClass(typeof(MotifyChapterMarkerNameCommand));
        commandRegistry.UnRegisterCommandClass(typeof(SequenceInsertMorphingTransitionCommand));
		commandRegistry.UnRegisterCommandClass(typeof(ApplyTrackTransparencyCommand));
		commandRegistry.UnRegisterCommandClass(typeof(DeleteTrackTransparencyCommand));
		commandRegistry.UnRegisterCommandClass(typeof(SequenceAddLUTCommand));
		commandRegistry.UnRegisterCommandClass(typeof(SetExportStateCommand));
		commandRegistry.UnRegisterCommandClass(typeof(SetProjectNoteCommand));
		commandRegistry.UnRegisterCommandClass(typeof(SequenceEffectTrackCommand));
		commandRegistry.UnRegisterCommandClass(typeof(SequencePanelSourceCommand_Add));
		commandRegistry.UnRegisterCommandClass(typeof(SequencePanelSourceCommand_Delete));
		commandRegistry.UnRegisterCommandClass(typeof(SequencePanelSourceCommand_Replace));
		commandRegistry.UnRegisterCommandClass(typeof(SequencePanelSourceCommand_ModifyProeprty));
		commandRegistry.UnRegisterCommandClass(typeof(SequencePanelSourceCommand_ResetShapes));
        commandRegistry.UnRegisterCommandClass(typeof(SequenceAddEffectClipTrackCommand));
        commandRegistry.UnRegisterCommandClass(typeof(SequenceSetMaskCreateSignCommand));
		commandRegistry.UnRegisterCommandClass(typeof(SequencePanelSourceCommand_SetType));
		commandRegistry.UnRegisterCommandClass(typeof(SequencePanelSourceCommand_SetFunctionType));
		commandRegistry.UnRegisterCommandClass(typeof(SequencePanelSourceCommand_SetMarkInOut));
		commandRegistry.UnRegisterCommandClass(typeof(SequenceAddClipMaskCommand));
		commandRegistry.UnRegisterCommandClass(typeof(SequenceSelectClipMask));
		commandRegistry.UnRegisterCommandClass(typeof(SequenceDeleteClipMask));
		commandRegistry.UnRegisterCommandClass(typeof(SequenceMoveClipMask));
        commandRegistry.UnRegisterCommandClass(typeof(SequenceLoadTrackMaskCommand));
        commandRegistry.UnRegisterCommandClass(typeof(SequenceSaveTrackMaskCommand));
        commandRegistry.UnRegisterCommandClass(typeof(SequenceLoadClipMaskCommand));
        commandRegistry.UnRegisterCommandClass(typeof(SequenceSaveClipMaskCommand));
        // Static source commands close the non-titler part of the list.
        commandRegistry.UnRegisterCommandClass(typeof(SequenceAddStaticSource));
        commandRegistry.UnRegisterCommandClass(typeof(SequenceReplaceStaticSource));
        commandRegistry.UnRegisterCommandClass(typeof(SequenceDeleteStaticSource));

		//Titler
		commandRegistry.UnRegisterCommandClass( typeof( CSelectRegionTitleCommand ) );

		// Titler block, unregistering the title commands in the order Init registered them.
		commandRegistry.UnRegisterCommandClass(typeof(CSelectObjectsTitleCommand));

		commandRegistry.UnRegisterCommandClass(typeof(CClearObjectSelectionTitleCommand));

		commandRegistry.UnRegisterCommandClass(typeof(CSetObjectVisibilityTitleCommand));

		commandRegistry.UnRegisterCommandClass(typeof(CDuplicateObjectTitleCommand));

		commandRegistry.UnRegisterCommandClass(typeof(CDestroyObjectsTitleCommand));

		commandRegistry.UnRegisterCommandClass(typeof(COrderObjectTitleCommand));

		commandRegistry.UnRegisterCommandClass(typeof(CReconnectObjectTitleCommand));

		commandRegistry.UnRegisterCommandClass(typeof(CReplaceObjectTitleCommand));

		commandRegistry.UnRegisterCommandClass(typeof(CAdjustObjectTitleCommand));

		commandRegistry.UnRegisterCommandClass(typeof(CMoveObjectTitleCommand));

		commandRegistry.UnRegisterCommandClass(typeof(CSetParameterTitleCommand));
		commandRegistry.UnRegisterCommandClass(typeof(CSetBoolParameterSceneCommand));
		commandRegistry.UnRegisterCommandClass(typeof(CSetDoubleParameterSceneCommand));

		commandRegistry.UnRegisterCommandClass(typeof(CGroupObjectsTitleCommand));

		commandRegistry.UnRegisterCommandClass(typeof(CUngroupObjectsTitleCommand));

		commandRegistry.UnRegisterCommandClass(typeof(CRegroupObjectsTitleCommand));

		commandRegistry.UnRegisterCommandClass(typeof(CAlignObjectsTitleCommand));

		commandRegistry.UnRegisterCommandClass(typeof(CSpaceObjectsTitleCommand));

		commandRegistry.UnRegisterCommandClass(typeof(CPositionObjectsTitleCommand));

		commandRegistry.UnRegisterCommandClass(typeof(CCreateTextLayerTitleCommand));
		
		commandRegistry.UnRegisterCommandClass(typeof(CDeleteInTextLayerTitleCommand));
		
		commandRegistry.UnRegisterCommandClass(typeof(CEnterTextEditModeTitleCommand));
		
		commandRegistry.UnRegisterCommandClass(typeof(CInsertStringIntoTextLayerTitleCommand));
		
		commandRegistry.UnRegisterCommandClass(typeof(CEditTextLayerTextTitleCommand));
		
		commandRegistry.UnRegisterCommandClass(typeof(CSetTextLayerFontTitleCommand));
		
		commandRegistry.UnRegisterCommandClass(typeof(CMoveTextLayerCursorTitleCommand));
		
		commandRegistry.UnRegisterCommandClass(typeof(CSelectTextLayerTextTitleCommand));
		
		commandRegistry.UnRegisterCommandClass(typeof(CSelectTextLayerWordTitleCommand));

		commandRegistry.UnRegisterCommandClass(typeof(CSelectTextLayerLineTitleCommand));
		
		commandRegistry.UnRegisterCommandClass(typeof(CSetTextLayerAlignmentCommand));
		
		commandRegistry.UnRegisterCommandClass(typeof(CSetTextLayerFlowCommand));

		commandRegistry.UnRegisterCommandClass(typeof(CCreateMediaLayersTitleCommand));

		commandRegistry.UnRegisterCommandClass(typeof(CCreateShapeLayersWithMediaTitleCommand));

		commandRegistry.UnRegisterCommandClass(typeof(CCreateShapeLayerTitleCommand));

		commandRegistry.UnRegisterCommandClass(typeof(CSetLayerTimesTitleCommand));

		commandRegistry.UnRegisterCommandClass(typeof(CAddMotionTitleCommand));

		commandRegistry.UnRegisterCommandClass(typeof(CDeleteMotionTitleCommand));

		commandRegistry.UnRegisterCommandClass(typeof(CApplyLookTitleCommand));

		commandRegistry.UnRegisterCommandClass(typeof(CUpdateFillColorDetailTitleCommand));

		commandRegistry.UnRegisterCommandClass(typeof(CUpdateFillGradientDetailTitleCommand));

		commandRegistry.UnRegisterCommandClass(typeof(CUpdateFillImageDetailTitleCommand));

		commandRegistry.UnRegisterCommandClass(typeof(CUpdateDetailTitleCommand));

		commandRegistry.UnRegisterCommandClass(typeof(CDetailSetKeyframeEnabledCommand));

		commandRegistry.UnRegisterCommandClass(typeof(CDetailDeleteKeyframeCommand));

		commandRegistry.UnRegisterCommandClass(typeof(CDeleteDetailTitleCommand));

		commandRegistry.UnRegisterCommandClass(typeof(CReorderDetailTitleCommand));

		commandRegistry.UnRegisterCommandClass(typeof(CAddDetailTitleCommand));

		commandRegistry.UnRegisterCommandClass(typeof(CSaveLookTitleCommand));

		commandRegistry.UnRegisterCommandClass(typeof(CDeleteBackgroundTitleCommand));

		commandRegistry.UnRegisterCommandClass(typeof(CSetBackgroundWithColorTitleCommand));

		commandRegistry.UnRegisterCommandClass(typeof(CSetBackgroundWithGradientTitleCommand));

		commandRegistry.UnRegisterCommandClass(typeof(CSetBackgroundWithMediaTitleCommand));

		commandRegistry.UnRegisterCommandClass(typeof(CSetBackgroundOpacityTitleCommand));

		commandRegistry.UnRegisterCommandClass(typeof(CSetBackgroundAudioTitleCommand));

		commandRegistry.UnRegisterCommandClass(typeof(CRemoveBackgroundAudioTitleCommand));

		commandRegistry.UnRegisterCommandClass(typeof(CSetBackgroundAudioFadeDurationTitleCommand));

		commandRegistry.UnRegisterCommandClass(typeof(CSetDurationTitleCommand));

		commandRegistry.UnRegisterCommandClass(typeof(CApplyImageToFaceDetailTitleCommand));

		commandRegistry.UnRegisterCommandClass(typeof(CSetBackgroundFitModeTitleCommand));

		commandRegistry.UnRegisterCommandClass(typeof(CSetBackgroundLumaKeyerTitleCommand));

		commandRegistry.UnRegisterCommandClass(typeof(CSetRotateTitleCommand));

		commandRegistry.UnRegisterCommandClass(typeof(CSetBackgroundVideoMarkInTitleCommand));

		commandRegistry.UnRegisterCommandClass(typeof(CSetFillVideoMarkInTitleCommand));

		commandRegistry.UnRegisterCommandClass(typeof(CCreateDVDButtonFromSelectionTitleCommand));

		commandRegistry.UnRegisterCommandClass(typeof(CRemoveDVDButtonFromSelectionTitleCommand));

		commandRegistry.UnRegisterCommandClass(typeof(CSetDVDButtonTypeFromSelectionTitleCommand));

		commandRegistry.UnRegisterCommandClass(typeof(CSetDVDButtonHighlightFromSelectionTitleCommand));
		
		commandRegistry.UnRegisterCommandClass(typeof(CSetDVDButtonAsDefaultFromSelectionTitleCommand));
		
		commandRegistry.UnRegisterCommandClass(typeof(CSetDVDButtonAsAutoPlayFromSelectionTitleCommand));
		
		commandRegistry.UnRegisterCommandClass(typeof(CSetDVDButtonStillThumbnailFromSelectionTitleCommand));
		
		commandRegistry.UnRegisterCommandClass(typeof(CSetDVDButtonColorsTitleCommand));

		commandRegistry.UnRegisterCommandClass(typeof(CCreateDVDButtonLayersTitleCommand));

		commandRegistry.UnRegisterCommandClass(typeof(CPasteXMLDataTitleCommand));

		commandRegistry.UnRegisterCommandClass(typeof(CAdjustSelectionRectangleTitleCommand));

		commandRegistry.UnRegisterCommandClass(typeof(CSetObjectMotionParametersCommand));

		commandRegistry.UnRegisterCommandClass(typeof(CSetObjectMotionParameterKeyframeEnableCommand));

		commandRegistry.UnRegisterCommandClass(typeof(CAddMotion3DCommand));

		commandRegistry.UnRegisterCommandClass(typeof(CAddMotionCommand));

		commandRegistry.UnRegisterCommandClass(typeof(CMotion3DIndexSelectCommand));

		commandRegistry.UnRegisterCommandClass(typeof(CMotion3DIndexSelectTypeCommand));

		commandRegistry.UnRegisterCommandClass(typeof(CTitlerOperatorCommand));

		commandRegistry.UnRegisterCommandClass(typeof(CTitlerMotionOperatorCommand));

		commandRegistry.UnRegisterCommandClass(typeof(CTitlerGeneralOperatorCommand));

		commandRegistry.UnRegisterCommandClass(typeof(CTitlerSetFlatCommand));

		commandRegistry.UnRegisterCommandClass(typeof(CTitleSetKeyframeGroupIDCommand));

		commandRegistry.UnRegisterCommandClass(typeof(CTitleLoadCommand));
		
		//DVD
		commandRegistry.UnRegisterCommandClass(typeof(CDVDBucketAddClipsCommand));
		// DVD bucket commands, in Init's order.
		commandRegistry.UnRegisterCommandClass(typeof(CDVDBucketMoveSelectedClipsCommand));
		commandRegistry.UnRegisterCommandClass(typeof(CDVDBucketAnchorSetCommand));
		commandRegistry.UnRegisterCommandClass(typeof(CDVDBucketClipsDeleteSelectedCommand));
		commandRegistry.UnRegisterCommandClass(typeof(CDVDBucketClipSelectRegionCommand));
		commandRegistry.UnRegisterCommandClass(typeof(CDVDBucketClipsSelectCommand));
		commandRegistry.UnRegisterCommandClass(typeof(CDVDBucketAnchorMoveCommand));
		commandRegistry.UnRegisterCommandClass(typeof(CDVDBucketAnchorsLockCommand));
		commandRegistry.UnRegisterCommandClass(typeof(CDVDBucketAnchorSelectCommand));
		commandRegistry.UnRegisterCommandClass(typeof(CDVDBucketAnchorsDeleteCommand));
		commandRegistry.UnRegisterCommandClass(typeof(CDVDBucketChaptersDeleteCommand));
		
		// Project XML Commands
		commandRegistry.UnRegisterCommandClass(typeof(CDVDAddItemsCommand));
		// The project XML and DVD menu commands run on here without a blank line, unlike Init, but
		// in the same order.
		commandRegistry.UnRegisterCommandClass(typeof(CDVDMenuAddPageCommand));
		commandRegistry.UnRegisterCommandClass(typeof(CDVDLinkNewItemsCommand));
		commandRegistry.UnRegisterCommandClass(typeof(CDVDLinkAnchorToLayerCommand));
		commandRegistry.UnRegisterCommandClass(typeof(CDVDLinkButtonToPositionCommand));
		commandRegistry.UnRegisterCommandClass(typeof(CDVDLinkButtonToMenuCommand));
		commandRegistry.UnRegisterCommandClass(typeof(CDVDLinkDeleteCommand));
		commandRegistry.UnRegisterCommandClass(typeof(CDVDProgramChainDeleteCommand));
		commandRegistry.UnRegisterCommandClass(typeof(CDVDSetProgramChainReturnCommand));
		commandRegistry.UnRegisterCommandClass(typeof(CDVDSetMenuTemplateCommand));
		commandRegistry.UnRegisterCommandClass(typeof(CDVDSelectMenuCommand));
		commandRegistry.UnRegisterCommandClass(typeof(CDVDProgramChainSelectCommand));
		commandRegistry.UnRegisterCommandClass(typeof(CDVDMenuMoveCommand));
		commandRegistry.UnRegisterCommandClass(typeof(CDVDMenuSelectButtonCommand));
		commandRegistry.UnRegisterCommandClass(typeof(CDVDMenuSetButtonThumbnailCommand));
		commandRegistry.UnRegisterCommandClass(typeof(CDVDCreateLinkToAnchorCommand));
		commandRegistry.UnRegisterCommandClass(typeof(CDVDCreateLinkToMenuCommand));
		commandRegistry.UnRegisterCommandClass(typeof(CDVDCreateLinkToPositionCommand));
		commandRegistry.UnRegisterCommandClass(typeof(CDVDChangeLinkToAnchorCommand));
		commandRegistry.UnRegisterCommandClass(typeof(CDVDChangeLinkToMenuCommand));
		commandRegistry.UnRegisterCommandClass(typeof(CDVDChangeLinkToPositionCommand));
		commandRegistry.UnRegisterCommandClass(typeof(CDVDChangeLinkOriginCommand));
		commandRegistry.UnRegisterCommandClass(typeof(CDVDDeleteItemsCommand));
		commandRegistry.UnRegisterCommandClass(typeof(CDVDAdjustProgramCommand));
		commandRegistry.UnRegisterCommandClass(typeof(CDVDDeleteReturnCommand));
		commandRegistry.UnRegisterCommandClass(typeof(CDVDPopulateSceneSelectionCommand));
		
		// Last unregistrations; subsystem shutdown follows.
		commandRegistry.UnRegisterCommandClass(typeof(CDVDMenuActivateNextPreviousButtonCommand));
		commandRegistry.UnRegisterCommandClass(typeof(CDVDMenuSetSceneLinkingModeCommand));
		commandRegistry.UnRegisterCommandClass(typeof(CDVDMenuSortCommand));
		commandRegistry.UnRegisterCommandClass(typeof(CDVDMenusConnectCommand));
		commandRegistry.UnRegisterCommandClass(typeof(CDVDMenuInsertLinkCommand));
		commandRegistry.UnRegisterCommandClass(typeof(CDVDMenuSetButtonNameCommand));
		
		
		// Subsystem shutdown begins only after the command classes are unregistered. Fx_Main was
		// the first thing started in Init and is the first thing stopped here.
		Fx_Main.DeInit();

		// These undo the three Register calls Init made after Fx_Main.Init. The order here is
		// titler, effect editor, time factory; Init's order was time factory, titler, effect
		// editor.
		CIRTTitler.Unregister();

		CIRTEffectEditor.Unregister();

		CMTimeFactory.Unregister();

		// Counterpart of NotificationManager.InitializeNotify, which is the last setup step before
		// event subscription in Init.
		NotificationManager.ShutdownNotify();

		// The operator record cache is cleared. Nothing in Init touches CXMLOperatorRecordCache
		// directly.
		CXMLOperatorRecordCache.Clear();
		
		// This call and the next are the counterparts of the CreativeElementsPixie.Instance and
		// CMediaManagerFlushHandler.Instance calls whose results Init discards.
		CreativeElementsPixie.Shutdown();
		CMediaManagerFlushHandler.Shutdown();

		// ShutDown reports NoError once it reaches this point. Only the factory and registry
		// checks can return anything else.
		return Error.NoError;
    }

	
	/// <summary>
	/// Set by PreInit and read only by Init; the constructor clears it. ShutDown ignores it and
	/// nothing resets it, so after one PreInit the instance stays marked ready.
	/// </summary>
	private bool	_isPreInit;
}

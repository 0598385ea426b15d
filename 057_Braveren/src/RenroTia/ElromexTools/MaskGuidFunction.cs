/*
 * Defines two sets of OperatorId constants, each built from three Guids: mask shape operators, and
 * functions or filters applied through a mask. Every entry is a public static field, created when
 * its class is first used. No field reads another, and nothing here maps one key to another. Many
 * entries share their first Guid and some share their third, so code that tells operators apart
 * has to look at all three Guids.
 */
using Braveren.TaltaNia;
using System;


namespace Braveren.RenroTia.ElromexTools
{
    /// <summary>
    /// Every shape entry uses the same first Guid and differs only in the second and third. The
    /// first Guid therefore marks the group, not the shape.
    /// </summary>
    public static class MaskShapeGuid
    {
        /// <summary>
        /// The Guid constructor accepts the braced form and ignores letter case, so these strings
        /// equal the same digits written lowercase or without braces. A malformed string throws
        /// FormatException, which surfaces as a TypeInitializationException the first time the
        /// class is touched.
        /// </summary>
        public static OperatorId MaskShapeOperatorID_Rectangle = new OperatorId(new Guid("{92983A6D-9BFE-4753-96A4-1C7A633EC8EB}"), new Guid("{5B083012-87ED-43D9-B646-0B349EBC3153}"), new Guid("{68CA97F3-39C7-4ED8-A523-EE49877BB184}"));

        /// <summary>
        /// Circle and Rectangle share the group Guid and nothing else, so a check on the first Guid
        /// alone treats them as the same.
        /// </summary>
        public static OperatorId MaskShapeOperatorID_Circle = new OperatorId(new Guid("{92983A6D-9BFE-4753-96A4-1C7A633EC8EB}"), new Guid("{2495CF6A-0822-45CA-AAF6-D245C641D358}"), new Guid("{FDE7498B-0504-43B7-968F-7E4BE2163C8B}"));

        public static OperatorId MaskShapeOperatorID_Vector = new OperatorId(new Guid("{92983A6D-9BFE-4753-96A4-1C7A633EC8EB}"), new Guid("{8A5F94DD-8991-44EF-A25D-26F4D4E72CD2}"), new Guid("{180702EB-D897-446B-9C3F-6AFF508F1718}"));

        /// <summary>
        /// Each field is static and not readonly, so an assignment from any caller replaces the key
        /// for every later reader in the process.
        /// </summary>
        public static OperatorId MaskShapeOperatorID_Gradient = new OperatorId(new Guid("{92983A6D-9BFE-4753-96A4-1C7A633EC8EB}"), new Guid("{C31B168D-0335-4BA1-A62E-713378056158}"), new Guid("{8F747E62-B10E-4D96-8B4E-B028C925E4C6}"));

        public static OperatorId MaskShapeOperatorID_Brush = new OperatorId(new Guid("{92983A6D-9BFE-4753-96A4-1C7A633EC8EB}"), new Guid("{28D4CD80-3DA8-478C-8D77-39684BE57278}"), new Guid("{865B9705-0E84-447A-8F04-205182D9D07C}"));

        public static OperatorId MaskShapeOperatorID_Dropper = new OperatorId(new Guid("{92983A6D-9BFE-4753-96A4-1C7A633EC8EB}"), new Guid("{9163C949-3894-4638-B9CD-429E3E90D3A3}"), new Guid("{1B7FD8E5-D32E-4854-A912-B7E46CCFA8DA}"));

        /// <summary>
        /// MultiPolygon, like every shape here, gets its own pair of second and third Guids under
        /// the shared first one.
        /// </summary>
        public static OperatorId MaskShapeOperatorID_MultiPolygon = new OperatorId(new Guid("{92983A6D-9BFE-4753-96A4-1C7A633EC8EB}"), new Guid("{CBBA874C-81B2-4D1A-97A2-6B48B9FAABF1}"), new Guid("{55F28CB4-13D9-4962-B369-39DC067D8C52}"));

        public static OperatorId MaskShapeOperatorID_Text = new OperatorId(new Guid("{92983A6D-9BFE-4753-96A4-1C7A633EC8EB}"), new Guid("{40B82732-56B5-4928-BF3A-0259665D4D1D}"), new Guid("{8ADE008F-8079-4851-A97B-2E42336C5A3D}"));

        public static OperatorId MaskShapeOperatorID_Freehand = new OperatorId(new Guid("{92983A6D-9BFE-4753-96A4-1C7A633EC8EB}"), new Guid("{18A35531-9606-4F68-B43D-3008D642DD51}"), new Guid("{52412D5C-5C26-4998-B54C-2E3AEC944708}"));

        public static OperatorId MaskShapeOperatorID_Import = new OperatorId(new Guid("{92983A6D-9BFE-4753-96A4-1C7A633EC8EB}"), new Guid("{E700C15D-71C2-4752-A447-B928F827AA2D}"), new Guid("{D239FF3A-0C12-4F99-96C8-4D5A11EB09C3}"));

        public static OperatorId MaskShapeOperatorID_ObjectMask = new OperatorId(new Guid("{92983A6D-9BFE-4753-96A4-1C7A633EC8EB}"), new Guid("{F90C0DD2-03FD-43FD-BF54-DA15AC683699}"), new Guid("{E59C1FB6-4A0A-4ED5-98B7-9261EB2C7381}"));

        /// <summary>
        /// Face ends the shape list. A new shape follows the pattern above only if it gets its own
        /// second and third Guid under the same first Guid.
        /// </summary>
        public static OperatorId MaskShapeOperatorID_Face = new OperatorId(new Guid("{92983A6D-9BFE-4753-96A4-1C7A633EC8EB}"), new Guid("{FC3266D7-3BD9-42A0-A325-6A4469E2B55D}"), new Guid("{B06043F2-E7C0-41B7-A1B2-BEC250785D15}"));



    }


    /// <summary>
    /// Keys for functions and filters applied under a mask, drawn from three first-Guid groups. The
    /// first group is the one shared with MaskShapeGuid. The second is the 35e7ce00 group, whose
    /// entries repeat one Guid in the second and third slots. The third is the DE43A45F group,
    /// which compares equal to the lowercase first Guid of MaskPanelPropertyID. ShiftChannels,
    /// RadialBlur, Noise and NoiseReduction share one third Guid, and MagnifyAdvanced and
    /// MagnifyPlus share another, so within those sets only the second Guid differs.
    /// </summary>
    public static class MaskNewFunctionGuid
    {
        /// <summary>
        /// The Old entries carry the shape group's first Guid, so that Guid alone does not separate
        /// shapes from these function keys.
        /// </summary>
        public static OperatorId MaskOldFunctionID_MaskFuntion = new OperatorId(new Guid("{92983A6D-9BFE-4753-96A4-1C7A633EC8EB}"), new Guid("{E9A523F2-BF3D-4C70-9C2E-7F5C77BDC78D}"), new Guid("{54B41A1A-61C0-446E-AF10-681D67236D6C}"));
        /// <summary>
        /// This is the only entry named as a filter; every other key in this class is named as a
        /// function.
        /// </summary>
        public static OperatorId MaskOldFilterID_MaskFilter = new OperatorId(new Guid("{92983A6D-9BFE-4753-96A4-1C7A633EC8EB}"), new Guid("{92DA3799-EF65-420B-9D73-9BE10AE61782}"), new Guid("{33DB2A55-B3BA-4FEB-9048-B14A463F6292}"));






        //新
        //ColorMap
        public static OperatorId MaskNewFunctionID_ColorMap = new OperatorId(new Guid("{35e7ce00-4872-11d0-90c3-0000e8ce8250}"), new Guid("{8fb1cb27-63ff-4e93-be63-4ce73d074577}"), new Guid("{8fb1cb27-63ff-4e93-be63-4ce73d074577}"));	//  	COLOR_MAP_ID	
        //DuoChrome
        public static OperatorId MaskNewFunctionID_DuoChrome = new OperatorId(new Guid("{35e7ce00-4872-11d0-90c3-0000e8ce8250}"), new Guid("{ccd2121c-da8f-43de-b280-75304f513814}"), new Guid("{ccd2121c-da8f-43de-b280-75304f513814}"));	//  	DUOCHROME_ID	
        //ShiftChannels
        public static OperatorId MaskNewFunctionID_ShiftChannels = new OperatorId(new Guid("{92983A6D-9BFE-4753-96A4-1C7A633EC8EB}"), new Guid("{41454658-41d1-4241-5368-696674204368}"), new Guid("{181C1E99-DFFD-4138-8322-8E4D77E062A4}"));	//  	SHIFT_CHANNELS_ID	

        //Turbulence
        public static OperatorId MaskNewFunctionID_Turbulence = new OperatorId(new Guid("{35e7ce00-4872-11d0-90c3-0000e8ce8250}"), new Guid("{45322efb-bb39-4ac9-a4f8-7712af2d5a58}"), new Guid("{45322efb-bb39-4ac9-a4f8-7712af2d5a58}"));	//  	TURBULENCE_CCPU_ID	
        //Cartoon
        public static OperatorId MaskNewFunctionID_Cartoon = new OperatorId(new Guid("{92983A6D-9BFE-4753-96A4-1C7A633EC8EB}"), new Guid("{DAF09ED2-2354-4780-B548-2EF340DFFE8D}"), new Guid("{08C269A1-567E-423D-81B9-5ADF3BCC74F5}"));	//  	CARTOON_CCPU_ID	
        //Detail Enhance
        public static OperatorId MaskNewFunctionID_DetailEnhance = new OperatorId(new Guid("{92983A6D-9BFE-4753-96A4-1C7A633EC8EB}"), new Guid("{4F6B7F6E-22CB-4245-896F-E6D6836E9ED3}"), new Guid("{1781367A-7CE3-4445-A61A-09C89D3A167C}"));
        //Oil Painting
        public static OperatorId MaskNewFunctionID_OilPainting = new OperatorId(new Guid("{92983A6D-9BFE-4753-96A4-1C7A633EC8EB}"), new Guid("{BF883A4F-3307-4963-8FC7-A3304FAC52AA}"), new Guid("{3EAEFAA7-3099-45A5-8320-1D0C0C255BA2}"));	//  	OIL_PAINTING_CCPU_ID	
        //Pencil Sketch
        public static OperatorId MaskNewFunctionID_PencilSketch = new OperatorId(new Guid("{92983A6D-9BFE-4753-96A4-1C7A633EC8EB}"), new Guid("{D52A25FF-D724-4FC5-8E19-D08E8B5C35F9}"), new Guid("{1801F985-4C71-4122-B46C-86BEE177C341}"));	//  	PENCIL_SKETCH_CCPU_ID	
        //Stylization
        public static OperatorId MaskNewFunctionID_Stylization = new OperatorId(new Guid("{92983A6D-9BFE-4753-96A4-1C7A633EC8EB}"), new Guid("{255FE656-6A99-4A57-925C-8A1FC0D44121}"), new Guid("{8693DCBF-2803-41DC-B794-28B0C3BFB89B}"));	//  	STYLIZATION_CCPU_ID	
        //Fractal Clouds
        public static OperatorId MaskNewFunctionID_FractalCloudsCPU = new OperatorId(new Guid("{92983A6D-9BFE-4753-96A4-1C7A633EC8EB}"), new Guid("{CF4AAC8A-AF1D-47fd-AB87-5A82108A6DAA}"), new Guid("{C47FD894-3919-4324-91AB-0950DA29391D}"));	//  	FRACTAL_CLOUDS_CPU_ID	
        //Posterize
        public static OperatorId MaskNewFunctionID_Posterize = new OperatorId(new Guid("{35e7ce00-4872-11d0-90c3-0000e8ce8250}"), new Guid("{6d772ac0-8e1f-496c-a8ad-75621aa4f22d}"), new Guid("{6d772ac0-8e1f-496c-a8ad-75621aa4f22d}"));	//  	POSTERIZE_ID	
        //Radial Blur
        public static OperatorId MaskNewFunctionID_RadialBlur = new OperatorId(new Guid("{92983A6D-9BFE-4753-96A4-1C7A633EC8EB}"), new Guid("{41454658-4177-41e2-5261-6469616c2042}"), new Guid("{181C1E99-DFFD-4138-8322-8E4D77E062A4}"));	//  	RADIAL_BLUR_ID	
        //RTEmboss
        public static OperatorId MaskNewFunctionID_RTEmboss = new OperatorId(new Guid("{35e7ce00-4872-11d0-90c3-0000e8ce8250}"), new Guid("{aafc2c33-5d94-42a0-a87c-8720aaa3d682}"), new Guid("{aafc2c33-5d94-42a0-a87c-8720aaa3d682}"));	//  	RT_EMBOSS_CCPU_ID	
        //Stained Glass
        public static OperatorId MaskNewFunctionID_StainedGlass = new OperatorId(new Guid("{DE43A45F-212E-41fe-8FFB-0F0203D79579}"), new Guid("{8CCA54DE-9A4B-45e0-AC24-0766DBA71FE7}"), new Guid("{E0C03CE9-F28A-4150-8CF3-C6EB36B11AD6}"));	//  	STAINED_GLASS_FUNCTION_ID	
        //Dream Glow
        public static OperatorId MaskNewFunctionID_DreamGlow = new OperatorId(new Guid("{35e7ce00-4872-11d0-90c3-0000e8ce8250}"), new Guid("{2dc23b55-dcf2-4107-b7fe-6b30452aa741}"), new Guid("{2dc23b55-dcf2-4107-b7fe-6b30452aa741}"));	//  	DREAM_GLOW_ID	
        //Earth Q
        public static OperatorId MaskNewFunctionID_EarthQuake = new OperatorId(new Guid("{35e7ce00-4872-11d0-90c3-0000e8ce8250}"), new Guid("{8a04c676-8527-4fd2-93d6-266abe5ce960}"), new Guid("{8a04c676-8527-4fd2-93d6-266abe5ce960}"));	//  	EARTH_Q_ID	
        //Magnify Advanced
        public static OperatorId MaskNewFunctionID_MagnifyAdvanced = new OperatorId(new Guid("{DE43A45F-212E-41fe-8FFB-0F0203D79579}"), new Guid("{021CDCDA-8FAB-41c8-B048-5035E9E03D51}"), new Guid("{2FADF878-19C2-455d-806A-225E3B9043A8}"));	//  	MAGNIFYADVANCED_FUNCTION_ID	
        //Magnify Plus
        public static OperatorId MaskNewFunctionID_MagnifyPlus = new OperatorId(new Guid("{DE43A45F-212E-41fe-8FFB-0F0203D79579}"), new Guid("{F8CF6C51-D797-4d2e-837B-F0B81C63BDFA}"), new Guid("{2FADF878-19C2-455d-806A-225E3B9043A8}"));	//  	MAGNIFY_PLUS_FUNCTION_ID	
        //Noise
        public static OperatorId MaskNewFunctionID_Noise = new OperatorId(new Guid("{92983A6D-9BFE-4753-96A4-1C7A633EC8EB}"), new Guid("{41454658-4145-4145-4e6f-697365414541}"), new Guid("{181C1E99-DFFD-4138-8322-8E4D77E062A4}"));	//  	NOISE_ID	
        //Noise Reduction
        public static OperatorId MaskNewFunctionID_NoiseReduction = new OperatorId(new Guid("{92983A6D-9BFE-4753-96A4-1C7A633EC8EB}"), new Guid("{F027E51E-5178-4b7c-B6D5-19BC843E196A}"), new Guid("{181C1E99-DFFD-4138-8322-8E4D77E062A4}"));	//  	NOISE_REDUCTION_ID	
        //Old Film
        public static OperatorId MaskNewFunctionID_OldFilm = new OperatorId(new Guid("{35e7ce00-4872-11d0-90c3-0000e8ce8250}"), new Guid("{784e2f10-8928-4f17-b86a-007fd8a07eb2}"), new Guid("{784e2f10-8928-4f17-b86a-007fd8a07eb2}"));	//  	OLD_FILM_ID	
        //Old Film Advanced
        public static OperatorId MaskNewFunctionID_OldFilmAdvanced = new OperatorId(new Guid("{35e7ce00-4872-11d0-90c3-0000e8ce8250}"), new Guid("{4a3f09cf-13cb-465f-9550-9c1594c544e5}"), new Guid("{4a3f09cf-13cb-465f-9550-9c1594c544e5}"));	//  	OLD_FILM_ADVANCED_ID	


    }

}

/*
 * Holds the state of a keyframe drag shared between the properties being dragged, and defines a
 * white-balance picker that turns a colour chosen with an eye dropper into temperature and tint.
 * The control listens to its EyeDropper and acts once the dropper reports Released. It then
 * converts the current colour's red, green and blue through getTempAntTintByRGB and writes both
 * results, truncated to integers, into the bound WhiteBalanceSelectorValueProperty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.Util
{
    /// <summary>
    /// StartDragKeyframe reads SelectProperty and the select range from this object and stores it,
    /// and the delta and end calls then write ShiftTime into it.
    /// </summary>
    public class DragTitleKeyframeParameter
    {
        public DragTitleKeyframeParameter()
        {
            _minDrag = Double.NaN;
            _maxDrag = Double.NaN;

        }
        public Double DragTime
        {
            get;
            set;
        }
        public Double DragVisibleStartTime
        {
            get;
            set;
        }
        public ExtendedTitleParameterValueProperty DragProperty
        {
            get;set;
        }
        public List<ExtendedTitleParameterValueProperty> SelectProperty
        {
            get;
            set;
        }
        public Double SelectFromTime
        {
            get;
            set;
        }
        public Double SelectToTime
        {
            get;
            set;
        }
        public Double ShiftTime
        {
            get;set;
        }
        private Double _minDrag = Double.NaN;
        private Double _maxDrag = Double.NaN;
        public Double DragMax
        {
            get
            {
                return _minDrag;
            }
            set
            {
                _minDrag = value;
            }
        }
        public Double DragMin
        {
            get
            {
                return _maxDrag;
            }
            set
            {
                _maxDrag = value;
            }
        }
    }
    /// <summary>
    /// Interaction logic for WhiteBalanceSelectorControl.xaml
    /// </summary>
    public partial class WhiteBalanceSelectorControl : UserControl
    {
        public WhiteBalanceSelectorControl()
        {
            InitializeComponent();
            EyeDropper.PropertyChanged += OnEyeDropperPropertyChanged;
        }
        /// <summary>
        /// Acts only when the DataContext is a WhiteBalanceSelectorValueProperty, the sender is a
        /// ColorEyeDropper and its state is Released; every other change is ignored.
        /// </summary>
        private void OnEyeDropperPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            WhiteBalanceSelectorValueProperty valueProperty = this.DataContext as WhiteBalanceSelectorValueProperty;
            Braveren.AppFramework.WPF.ColorEyeDropper eyeDropper = sender as Braveren.AppFramework.WPF.ColorEyeDropper;

            if (valueProperty == null || eyeDropper == null || eyeDropper.EyeDropperState != Braveren.AppFramework.WPF.ColorEyeDropperState.Released)
                return;

            Braveren.AppFramework.WPF.RGB rgb = new Braveren.AppFramework.WPF.RGB(eyeDropper.CurrentColor.R, eyeDropper.CurrentColor.G, eyeDropper.CurrentColor.B);
            double temp = 0;
            double tint = 0;
            getTempAntTintByRGB(rgb.Red, rgb.Green, rgb.Blue, ref temp, ref tint);

            // The (int) casts truncate toward zero, so a tint of −66.67 is stored as −66.
            valueProperty.Value.CBCR = new WhiteBalanceSelectorValue_CBCR((int)temp, (int)tint);
        }
        /// <summary>
        /// Both outputs are clamped to −100..100. Equal components give lMD 0, so lDD and lTint are
        /// both 0 and the result is (0, 0). For R 200, G 100 and B 100: lMD is −100, lPD is 100,
        /// lDD is −1 and lTint is (−100 + 66.67) / 50 = −0.667, which gives temp −100 and tint
        /// −66.67.
        /// </summary>
        private void getTempAntTintByRGB(double R, double G, double B, ref double temp, ref double tint)
        {
            double f13   = 1.0 / 3.0;
	        double f14   = 1.0 / 4.0;
	        double f18   = 1.0 / 8.0;
	
	        double lR = R;
	        double lG = G;
	        double lB = B;
	        double lAux = 0;

	        double lSign = 1.0;
	        // When blue exceeds red, both sets of copies are swapped so that R ≥ B below, and
	        // lSign restores the direction of the difference at the end.
	        if (R < B)
	        {
		        lAux = R;
		        R = B;
		        B = lAux;
		        lAux = lR;
		        lR = lB;
		        lB = lAux;
		        lSign = -1.0f;
	        }

	        double lMD = B - R;
	        double lPD = R * f13 + B * f13;
	        double lDD;

	        // The middle case sets lDD to 0 for a near-zero difference, so the last case, which
	        // divides by a third of R + B, does not run when both are 0.
	        if ((B == 0 || R == 0) && (Math.Abs(lMD) == 1))
	        {
		        lDD = lMD*2.16;
	        }
	        else if (Math.Abs(lMD) < 0.01)
	        {
		        lDD = 0;
	        }
	        else
	        {
		        lDD = lMD / lPD;
	        }

	        // main equations
	        double lTint = (lG - lR) - (lR * f13) * lDD;
	        double lCTemp = lG * f14 + lR * f18;
	
	        if (Math.Abs(lTint) < 0.01)
	        {
		        lTint = 0;
	        }
	        else 
	        {
		        if (Math.Abs(lCTemp) < 0.01)       // let's protect against approaching infinity when lCTemp is 0
		        {
			        lCTemp += 1.0;
		        }
		        lTint = lTint / lCTemp;
	        }

	        // arrange for correct output
	        lDD *= (lSign * 100);
	        lTint *= 100;
	
            temp = Math.Max(-100, Math.Min(100, lDD));
            tint = Math.Max(-100, Math.Min(100, lTint));
        }
    }
}

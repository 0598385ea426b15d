/*
 * Holds a fill as a solid TitlerColor or a TitlerGradientBrush, with at most one of them set,
 * because each setter clears the other field. IsColorEqual compares two instances by checking
 * solid colours channel by channel or gradients part by part. It only matches like with like, so a
 * solid colour never equals a gradient.
 */
using System;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    [Serializable]
    public class FillColor
    {
        public bool HasColor
        {
            get
            {
                return _color != null;
            }
        }

        public bool HasGradient
        {
            get
            {
                return _gradient != null;
            }
        }

        public TitlerColor Color
        {
            get
            {
                return _color;
            }

            // Assigning a colour drops any gradient, so assigning null here leaves the fill with
            // neither a colour nor a gradient.
            set
            {
                _color = value;
                _gradient = null;
            }
        }

        public TitlerGradientBrush Gradient
        {
            get
            {
                return _gradient;
            }

            set
            {
                _gradient = value;
                _color = null;
            }
        }

        /// <summary>
        /// Compares the A, B, G and R channel values. Callers pass only non-null colours, having
        /// checked HasColor first.
        /// </summary>
        private static bool AreColorsEqual(TitlerColor Color1, TitlerColor Color2)
        {
            if(Color1.ColorA == Color2.ColorA
                && Color1.ColorB == Color2.ColorB
                && Color1.ColorG == Color2.ColorG
                && Color1.ColorR == Color2.ColorR)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks the cheap differences first, spread type and then angle, and then walks the stop
        /// positions and the colours in order. The same stops listed in another order therefore
        /// count as different.
        /// </summary>
        private static bool AreGradientsEqual(TitlerGradientBrush Gradient1, TitlerGradientBrush Gradient2)
        {
            #region Check FillSpreadType

            if(Gradient1.FillSpreadType != Gradient2.FillSpreadType)
            {
                return false;
            }

            #endregion Check FillSpreadType

            #region Check Angle

            if(Gradient1.Angle != Gradient2.Angle)
            {
                return false;
            }

            #endregion Check Angle

            #region Check ColorPositionsPercents

            // The counts are compared before each loop so that index i stays in range for
            // Gradient2's lists.
            if(Gradient1.ColorPositionPercents.Count != Gradient2.ColorPositionPercents.Count)
            {
                return false;
            }

            for(int i = 0; i < Gradient1.ColorPositionPercents.Count; i++)
            {
                if(Gradient1.ColorPositionPercents[i] != Gradient2.ColorPositionPercents[i])
                {
                    return false;
                }
            }

            #endregion Check ColorPositionsPercents

            #region Check GradientColor count

            if(Gradient1.Colors.Count != Gradient2.Colors.Count)
            {
                return false;
            }

            for(int i = 0; i < Gradient1.Colors.Count; i++)
            {
                if(Gradient1.Colors[i] != Gradient2.Colors[i])
                {
                    return false;
                }
            }

            #endregion Check GradientColor count

            return true;
        }

        public static bool IsColorEqual(FillColor value1, FillColor value2)
        {
            if(value1 == null && value2 == null)
            {
                return true;
            }
            else if(value1 == null)
            {
                return false;
            }
            else if(value2 == null)
            {
                return false;
            }

            // If both have solid colours that differ, the gradient branch below cannot match
            // either, because a FillColor holding a colour has a null gradient, so the result is
            // false.
            if(value1.HasColor && value2.HasColor)
            {
                if(AreColorsEqual(value1.Color, value2.Color))
                {
                    return true;
                }
            }

            if(value1.HasGradient && value2.HasGradient)
            {
                if(AreGradientsEqual(value1.Gradient, value2.Gradient))
                {
                    return true;
                }
            }

            return false;
        }

        private TitlerColor _color;
        private TitlerGradientBrush _gradient;
    }
}

/*
 * Facet-refinement attribute whose constructors pass everything on to
 * AttributeFacetRefinementBase. Its defaults come from Initialize, which SetDefaultValue simply
 * runs again. Initialize lets the base set up first, then overwrites the numeric values through
 * their String text and resets each flag.
 */
using System;
using System.Xml.Serialization;

namespace IXRANEX.Managed.DAFUL
{
    [Serializable]
    public class AttributeFacetRefinement : AttributeFacetRefinementBase
    {
        public AttributeFacetRefinement()
        {
        }

        /// <summary>
        /// This overload omits the maximum grid line; it and the next overload pass every Variable
        /// and flag to the base unchanged.
        /// </summary>
        public AttributeFacetRefinement(Variable varMaxFacetSize,
                                                Variable varAngularTolerance,
                                                Variable varFacetAspectRatio,
                                                bool bUseMaximumFacetSize,
                                                bool bUseSurfaceAngularTolerance,
                                                bool bUseFacetAspectRatio,
                                                bool bDoNotUseGRID_TO_EDGES,
                                                bool bDoNotUseApprox_eval)
            : base(varMaxFacetSize,
                    varAngularTolerance,
                    varFacetAspectRatio,
                    bUseMaximumFacetSize,
                    bUseSurfaceAngularTolerance,
                    bUseFacetAspectRatio,
                    bDoNotUseGRID_TO_EDGES,
                    bDoNotUseApprox_eval)
        {
        }

        public AttributeFacetRefinement(Variable varMaxGridLine,
                                                Variable varMaxFacetSize,
                                                Variable varAngularTolerance,
                                                Variable varFacetAspectRatio,
                                                bool bUseMaximumGridLine,
                                                bool bUseMaximumFacetSize,
                                                bool bUseSurfaceAngularTolerance,
                                                bool bUseFacetAspectRatio,
                                                bool bDoNotUseGRID_TO_EDGES,
                                                bool bDoNotUseApprox_eval)
            : base(varMaxGridLine,
                    varMaxFacetSize,
                    varAngularTolerance,
                    varFacetAspectRatio,
                    bUseMaximumGridLine,
                    bUseMaximumFacetSize,
                    bUseSurfaceAngularTolerance,
                    bUseFacetAspectRatio,
                    bDoNotUseGRID_TO_EDGES,
                    bDoNotUseApprox_eval)
        {
        }

        public override void Initialize()
        {
            base.Initialize();

            this.MaximumGridLine.String = "512";
            this.MaximumFacetSize.String = "0.0";
            this.SurfaceAngularTolerance.String = "15.0";
            this.FacetAspectRatio.String = "0.0";
            this.MinimumUGridLine.String = "0.0";
            this.MinimumVGridLine.String = "0.0";
            this.SurfaceTolerance.String = "0.0";

            this.UseMaximumGridLine = false;
            this.UseMaximumFacetSize = true;
            this.UseSurfaceAngularTolerance = true;
            this.UseFacetAspectRatio = true;
            this.UseGRID_TO_EDGES = true;
            this.UseApprox_eval = false;
            this.UseMinimumUGridLine = false;
            this.UseMinimumVGridLine = false;
            this.UseSurfaceTolerance = false;
            this.UseFaceOption = true;
            this.UseDefaultValues = true;
        }

        /// <summary>
        /// Ignores objContainer and restores the full Initialize state, including UseDefaultValues
        /// true. The SetDefaultValue in AttributeGeometryRepresentation resets only part of the
        /// state instead.
        /// </summary>
        public override void SetDefaultValue(ObjectBase objContainer)
        {
            this.Initialize();
        }
    }
}

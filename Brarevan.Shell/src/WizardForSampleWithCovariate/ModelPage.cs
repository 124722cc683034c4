using Brarevan.Shell.Controls;

namespace Brarevan.Shell.WizardForSampleWithCovariate
{
    /// <summary>
    /// Estimation of a regression model of a sample with covariates and identification of its
    /// failure law: the sample's page, over this sample.
    /// </summary>
    public class ModelPage : WizardForSample.ModelPage
    {
        public ModelPage(SampleWithCovariateControl sampleControl) : base(sampleControl) { }
    }
}

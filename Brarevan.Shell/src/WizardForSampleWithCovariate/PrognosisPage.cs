using Brarevan.Shell.Controls;

namespace Brarevan.Shell.WizardForSampleWithCovariate
{
    /// <summary>
    /// The functions of a model of the sample at a covariate, and the prognosis by it: the sample's
    /// page, over this sample's models.
    /// </summary>
    public class PrognosisPage : WizardForSample.PrognosisPage
    {
        public PrognosisPage(SampleWithCovariateControl sampleControl) : base(sampleControl) { }
    }
}

/*
 * Names the two view orientations: normal to the sample or to the stage.
 */
namespace NORVOLOR.Mustang.Controls.Automation
{
    public enum ViewPosition
    {
        SampleNormal,
        StageNormal
    }
}

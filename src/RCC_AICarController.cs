/// <summary>
/// An AI car: its race progress, under the racer name that its scene gives it.
/// </summary>
public class RCC_AICarController : RCC_RaceProgress
{
	public string strRacerName;
}

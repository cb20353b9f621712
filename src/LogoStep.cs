/// <summary>
/// Startup steps in order, from the logo to the game start. eCount is 5, the number of steps.
/// </summary>
public enum LogoStep
{
	eISLogo,
	eClass,	
	eMovie,
	ePreStartGame,
	eStartGame,
	eCount
}

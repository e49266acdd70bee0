// Screen names sent to analytics.
public enum SCREENS
{
	/// <summary>
	/// Names are sent as written, so renaming a member changes the screen reported.
	/// </summary>
	inicio,
	mapa,
	batalla,
	inventario,
	darkbook,
	armeria,
	tienda,
	cofre
}

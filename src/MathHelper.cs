public static class MathHelper {
	
	public const float Pi = 3.14159265358979323846f;
	public const float HalfPi = (Pi / 2.0f);

	/*
	 * Calculates the linear interpolation between two values.
	 *		
	 * For example:
	 * Linear Interpolation Between 10 and 20 by 24% is 12.4
	 * 
	 * Parameters: 
	 * 	double from - value to interpolate
	 * 	double to - value to interpolate
	 * 	double step - step for interpolation
	 */
	public static float Lerp(double from, double to, double step) {
		// Step is not clamped, so values outside 0 to 1 extrapolate beyond from or to.
		return (float)((to - from) * step + from);
	}
}

using UnityEngine;

/// <summary>
/// Statick class implements the Perlin random and the interpolation
/// </summary>
public class Noise {
  /// <summary>
  /// Generate the factor of value point x
  /// </summary>
  /// <param name="point"> The point of the axes us an independent variable in the math function</param>
  public static float Perlin(Vector3 point, float multiplier = 1.0f) {
    return GetPerlinNoise(point.x * multiplier, point.y * multiplier, point.z * multiplier);
  }
    
  /// <summary>
  /// Calculate perlin coefficient
  /// </summary>
  private static float GetPerlinNoise(float x, float y, float z) {
    // The offset keeps inputs above -1000 positive, so the int cast floors and % 256 stays
    // non-negative; lower inputs give negative indices and throw.
    x += 1000;
    y += 1000;
    z += 1000;

    var firstBoundary = (int) x;
    var secondBoundary = (int) y;
    var thirdBoundary = (int) z;

    var xValue = x - firstBoundary;
    var yValue = y - secondBoundary;
    var zValue = z - thirdBoundary;

    // A value read from the z cell shifts the y index, so neighbouring z slices use different
    // rows.
    var hash = (byte) (rawData[0, thirdBoundary % 256] * 255);      
    
    var resultUpper = rawData[firstBoundary % 256, (secondBoundary + hash) % 256] * 
      (1 - xValue) + rawData[(firstBoundary + 1) % 256, (secondBoundary + hash) % 256] * xValue;
    
    var resultDown = rawData[firstBoundary % 256, (secondBoundary + hash + 1) % 256] * 
      (1 - xValue) + rawData[(firstBoundary + 1) % 256, (secondBoundary + hash + 1) % 256] * xValue;

    var resultFront = resultUpper * (1 - yValue) + resultDown * yValue;
    
    hash = (byte) (rawData[0, (thirdBoundary + 1) % 256] * 255);

    resultUpper = rawData[firstBoundary % 256, (secondBoundary + hash) % 256] * 
      (1 - xValue) + rawData[(firstBoundary + 1) % 256, (secondBoundary + hash) % 256] * xValue;

    resultDown = rawData[firstBoundary % 256, (secondBoundary + hash + 1) % 256] * 
      (1 - xValue) + rawData[(firstBoundary + 1) % 256, (secondBoundary + hash + 1) % 256] * xValue;

    var resultBehind = resultUpper * (1 - yValue) + resultDown * yValue;

    // Linear interpolation in x, then y, then z; table values lie in [-0.5, 0.5), so the result
    // does too.
    return resultFront * (1 - zValue) + resultBehind * zValue;
  }

  // constant numbers for generation sequence 
  private const int a = 106, b = 1283, m = 6075;
  
  // row data array
  private static float[,] rawData;
  
  /// <summary>
  /// Static constructor for firstly create noise array and random generator using Linear congruential method 
  /// </summary>
  static Noise ()
  {
    rawData = new float[256, 256];

    // Fixed seed, so the table is identical on every run.
    int prev = 2; // start value
    for (var i = 0; i < 256; i++)
    {
      for (var j = 0; j < 256; j++)
      {
        // prev stays within 0..6074, so no overflow; from 2 the first value is 1495, stored as
        // about -0.254.
        prev = (prev * a + b) % m; // current value
        rawData[i, j] = prev / (float) m - 0.5f; // set current value
      } 
    }
  }
}

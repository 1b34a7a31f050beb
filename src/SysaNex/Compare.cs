/*
 * Float comparison helpers: RoughlyEquals treats two floats as equal when their absolute
 * difference is at most epsilon, inclusive.
 */
using UnityEngine;

namespace SysaNex {
  public static class Compare {
    public const float REASONABLE_EPSILON = 0.00012207031f;
    
    public const float REASONABLE_EPSILON_SQR = 0.00012207031f * 0.00012207031f;

    public static bool RoughlyEquals(this float value, float value1, float epsilon = REASONABLE_EPSILON) {
      return Mathf.Abs(value - value1) <= epsilon;
    }
  }
}

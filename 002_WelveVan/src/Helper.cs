/*
 * Tests whether two line segments, p11 to p12 and p21 to p22, cross, and writes the crossing point
 * into intersection only on success. It first rejects segments whose x or y extents don't overlap,
 * then checks both segment parameters against zero and den by sign rather than dividing.
 */
using UnityEngine;
public static class Helper {
    public static bool IsV2LineIntersection(Vector2 p11, Vector2 p12, Vector2 p21, Vector2 p22, ref Vector2 intersection) {

        float xdiff10 = p12.x - p11.x;
        float xdiff32 = p21.x - p22.x;
        float x0, x1;

        // Orders the first segment's x range into x0..x1; endpoints that only touch still pass, as
        // the comparisons are strict.
        if (xdiff10 < 0.0f) {
            x0 = p12.x;
            x1 = p11.x;
        } else {
            x1 = p12.x;
            x0 = p11.x;
        }

        if (xdiff32 > 0.0f) {
            if (x1 < p22.x || p21.x < x0) {
                return false;
            }
        } else {
            if (x1 < p21.x || p22.x < x0) {
                return false;
            }
        }

        float ydiff10 = p12.y - p11.y;
        float ydiff32 = p21.y - p22.y;
        float y0, y1;

        if (ydiff10 < 0.0f) {
            y0 = p12.y;
            y1 = p11.y;
        } else {
            y1 = p12.y;
            y0 = p11.y;
        }

        if (ydiff32 > 0.0f) {
            if (y1 < p22.y || p21.y < y0) {
                return false;
            }
        } else {
            if (y1 < p21.y || p22.y < y0) {
                return false;
            }
        }

        float xdiff20 = p11.x - p21.x;
        float ydiff20 = p11.y - p21.y;
        // num1/den is the fraction along the first segment; it must lie in 0..1.
        float num1 = (ydiff32 * xdiff20 - xdiff32 * ydiff20);
        float den = (ydiff10 * xdiff32 - xdiff10 * ydiff32);
        if (den > 0.0f) {
            if (num1 < 0.0f || num1 > den) {
                return false;
            }
        } else {
            if (num1 > 0.0f || num1 < den) {
                return false;
            }
        }

        // num/den is the matching fraction along the second segment.
        float num = (xdiff10 * ydiff20 - ydiff10 * xdiff20);
        if (den > 0.0f) {
            if (num < 0.0f || num > den) {
                return false;
            }
        } else {
            if (num > 0.0f || num < den) {
                return false;
            }
        }

        // Parallel or collinear segments give den zero and report no intersection.
        if (den == 0.0f) {
            return false;
        }

        // Example: (0,0)-(2,2) against (0,2)-(2,0) gives num1 -4 and den -8, so the point is
        // (1,1).
        float t1 = num1 * xdiff10;
        intersection.x = p11.x + t1 / den;
        t1 = num1 * ydiff10;
        intersection.y = p11.y + t1 / den;
        return true;
    }
}

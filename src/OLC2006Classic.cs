using System.ComponentModel;
using System.Collections;

namespace ALRITRA {
	/// <summary>
	/// Summary description for OLC2006Classic.
	/// </summary>
	public class OLC2006Classic : LegOptimizer {

		public OLC2006Classic(Log flight) : base(flight) {
			LEGS = 6;
			// Seven weights for six legs; only the first six are used by OptimizeLegs, and the
			// last searched leg counts 0.8.
			weight = new float[] {1f, 1f, 1f, 1f, 1f, 0.8f, 0.6f};
		}

		public override void Optimize(System.ComponentModel.BackgroundWorker backgroundWorker) {
			GPSFIX[] dpStart = log._logDP;
			int ix, iy;
			ArrayList ranges = new ArrayList();
			double altStart;

			int max = dpStart.Length - 1;
			int startOverall = 0, stopOverall = max;
			int lastx = 0;

			// Start to finish altitude loss within 1000m?
			if (dpStart[startOverall].GPSAltitude - dpStart[stopOverall].GPSAltitude <= 1000) {
				ranges.Add(new int[] {startOverall, stopOverall});
			} else {
				// Find the widest ranges whose altitude loss is within 1000m
				for (iy=startOverall; iy<stopOverall; iy++) {
					altStart=dpStart[iy].GPSAltitude;
					for (ix=stopOverall; ix>iy; ix--) {
						if (altStart - dpStart[ix].GPSAltitude <= 1000 && ix - iy > lastx) {
							ranges.Add(new int[] { iy, ix });
							lastx = ix-iy;
							break;
						}
					}
				}
			}
			// Earlier ranges are first in the found result set.

			OptimizeLegs(ranges, 4);
		}

		public override string ToString() {
			return "OLC 2006 Classic";
		}
	}
}

using System;

/** Callback when reporting progress on an incremental AchievementCallback. */

namespace GooglePlayGames {
  /// <summary>
  /// Signature for reporting incremental achievement progress. The callback receives a bool result.
  /// </summary>
  internal delegate void ReportProgress(string id, double progress, Action<bool> callback);
}

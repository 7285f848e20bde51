/*
 * Keeps two maps from challenge id to level. One holds the latest passed level, which a replay win
 * can lower; the other holds the best passed level, which only grows. Ids that are missing read as
 * 0.
 */
using System;
using System.Collections.Generic;

[Serializable]
class ChallengeProgress {

    private Dictionary<int, int> maxPassedDict;
    private Dictionary<int, int> currentPassedDict;

    public ChallengeProgress() {
        maxPassedDict = new Dictionary<int, int>();
        currentPassedDict = new Dictionary<int, int>();
    }

    public int GetMaxPassedLevel(int challengeId) {
        if (maxPassedDict.ContainsKey(challengeId)) {
            return maxPassedDict[challengeId];
        }

        return 0;
    }

    public int GetCurrentPassedLevel(int challengeId) {
        // Accepts a null current map and reads it as 0; SetPassedLevel recreates the map on its
        // first write.
        if (currentPassedDict == null) {
            return 0;
        }

        if (currentPassedDict.ContainsKey(challengeId)) {
            return currentPassedDict[challengeId];
        }

        return 0;
    }

    public void SetPassedLevel(int challengeId, int passedLevel) {
        if (currentPassedDict == null) {
            currentPassedDict = new Dictionary<int, int>();
        }

        currentPassedDict[challengeId] = passedLevel;
        // Keeps the best value when it already equals or exceeds the new level, e.g. best 12 and a
        // pass of 7 leave the best at 12 while current becomes 7.
        if (maxPassedDict.ContainsKey(challengeId) && maxPassedDict[challengeId] >= passedLevel) {
            return;
        }

        maxPassedDict[challengeId] = passedLevel;
    }

    public bool IsPassedCurrentChallenge(int id, int levelCount) {
        if (maxPassedDict.ContainsKey(id) && maxPassedDict[id] >= levelCount) {
            return true;
        }

        return false;
    }
}

/*
 * Outcomes of reading a profile: success, missing file, missing hash, or hash mismatch.
 */
using UnityEngine;

namespace game {
    public enum READ_PROFILE_RESULT { READ_SUCCESS, FILE_NOT_FOUND, HASH_NOT_FOUND, HASH_DOES_NOT_MATCH }
}

using UnityEngine;

/// <summary>
/// Codes start at 1, so 0 is not a named error.
/// </summary>
public enum SpasNativeErrorCode
{
    kPicImageUserCanceled       = 1,   // user : unsupported image, pick request return user cancled
    kPickImageLoadFailed        = 2,   // native : photoset load failed
    kPickImageNativeError       = 3,   // native : unknown error
}

/*
 * Three notification permission states; NotDetermined is the zero default.
 */
using UnityEngine;

public enum OSNotificationPermission {
    NotDetermined = 0,
    Denied,
    Authorized,
}

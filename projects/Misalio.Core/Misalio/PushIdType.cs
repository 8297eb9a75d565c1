/*
 * Push identifier kinds for FCM, APNs and web, coded 1, 2 and 4.
 */
namespace Misalio;

public enum PushIdType
{
   FCM_TYPE_ID = 1,
   APNS_TYPE_ID = 2,
   WEB_TYPE_ID = 4
}

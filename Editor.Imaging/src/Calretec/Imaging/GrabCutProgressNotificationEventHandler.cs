/*
 * Callback signature for GrabCutEngine progress updates and their arguments.
 */
namespace Calretec.Imaging;

public delegate void GrabCutProgressNotificationEventHandler(GrabCutEngine sender, GrabCutProgressNotificationEventArgs args);

/*
 * Callback signature for alpha progress raised by a GrabCutEngine.
 */
namespace Calretec.Imaging;

public delegate void AlphaProgressNotificationEventHandler(GrabCutEngine sender, AlphaProgressNotificationEventArgs args);

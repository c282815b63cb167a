/*
 * Declares the callback signature for handlers that take a sender and AdEventArgs.
 */
namespace Calretec.Boost;

public delegate void AdEventHandler(object sender, AdEventArgs e);

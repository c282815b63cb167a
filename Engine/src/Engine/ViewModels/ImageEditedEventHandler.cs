/*
 * Declares the callback signature for handlers that take a sender and ImageEditedEventArgs.
 */
namespace Engine.ViewModels;

public delegate void ImageEditedEventHandler(object sender, ImageEditedEventArgs e);

/*
 * Sends a mail through the Simple MAPI MAPISendMail call. The unmanaged sender, recipient and
 * optional attachment structures are copied into global memory. Their pointers are linked into a
 * MapiMessage, which is passed by reference. The blocks are freed after the call returns or
 * throws. Success is reported only for a zero MAPI result.
 */
using System;
using System.Runtime.InteropServices;
using Devart.Shell;

/// <summary>
/// Layout mirrors the MAPI file descriptor, so field order and types must not change; strings
/// marshal as ANSI pointers.
/// </summary>
internal struct MapiFileDescriptor
{
    public uint Reserved;       // must be 0
    public uint Flags;
    public uint Position;
    [MarshalAs(UnmanagedType.LPStr)]
    public string PathName;
    /// <summary>
    ///  The name of the attachment (example: Myfile.txt). If the name is unknown, use the name from the PathName member (example: MyfilE.txt).
    /// </summary>
    [MarshalAs(UnmanagedType.LPStr)]
    public string FileName;
    public IntPtr FileType;
}

/// <summary>
/// Layout mirrors the MAPI recipient structure; RecipClass distinguishes originator from recipient.
/// </summary>
internal struct MapiRecipient
{
    public uint Reserved;       // must be 0
    public uint RecipClass;
    [MarshalAs(UnmanagedType.LPStr)]
    public string Name;
    [MarshalAs(UnmanagedType.LPStr)]
    public string Address;
    public uint EntryIdSize;
    public IntPtr EntryId;
}

namespace Devart
{
    // http://support.microsoft.com/kb/310713/en-us

    public struct MapiMessage
    {
        /// <summary>
        /// Field order matches the native MAPI message, which MAPISendMail reads directly.
        /// </summary>
        public uint ulReserved;
        [MarshalAs(UnmanagedType.LPStr)]
        public string lpszSubject;
        [MarshalAs(UnmanagedType.LPStr)]
        public string lpszNoteText;
        [MarshalAs(UnmanagedType.LPStr)]
        public string lpszMessageType;
        [MarshalAs(UnmanagedType.LPStr)]
        public string lpszDateReceived;
        [MarshalAs(UnmanagedType.LPStr)]
        public string lpszConversationID;
        public uint flFlags;
        public IntPtr lpOriginator;
        public uint nRecipCount;
        public IntPtr lpRecips;
        public uint nFileCount;
        public IntPtr lpFiles;
    }

    /// <summary>
    /// http://support.microsoft.com/kb/310713/en-us
    /// </summary>
    public class SendMail
    {
        [DllImport("MAPI32.DLL")]
        static extern int MAPISendMail(IntPtr lhSession,
                                    IntPtr ulUIParam,
                                    ref MapiMessage lpMessage,
                                    uint flFlags,
                                    uint ulReserved);

        /// <summary>
        /// Only the static Send is used, so instances are not created.
        /// </summary>
        private SendMail()
        {
        }

        /// <summary>
        /// http://support.microsoft.com/kb/310713/en-us
        /// </summary>
        public static bool Send(string mailToAddr, string mailToName, string mailFromName, string mailSubject, string mailText, string mailAttachment, IntPtr windowHandle) {
            int lastError;
            MapiMessage message;
            MapiRecipient recipient;
            MapiRecipient sender;
            IntPtr messageAttachment = IntPtr.Zero;

            message = new MapiMessage();
            recipient = new MapiRecipient();
            sender = new MapiRecipient();


            //Populate the message with our values:
            sender.RecipClass = 0; // MAPI_ORIG;
            sender.Name = mailFromName;

            recipient.RecipClass = 1; // MAPI_TO
            recipient.Address = "SMTP:" + mailToAddr;
            recipient.Name = mailToName;

            // Each block is sized from the marshaled layout and freshly allocated, so
            // StructureToPtr has no old contents to release.
            IntPtr senderPointer = Marshal.AllocHGlobal(Marshal.SizeOf(sender));
            Marshal.StructureToPtr(sender, senderPointer, false);

            IntPtr recipientPointer = Marshal.AllocHGlobal(Marshal.SizeOf(recipient));
            Marshal.StructureToPtr(recipient, recipientPointer, false);

            message.lpszSubject = mailSubject;
            message.lpszNoteText = mailText;
            message.lpOriginator = senderPointer;
            message.nRecipCount = 1;
            message.lpRecips = recipientPointer;

            //Determine if we have an attachment:
            if (mailAttachment != null) {
                MapiFileDescriptor attachment = new MapiFileDescriptor();
                // All bits set is MAPI's -1 position, meaning the attachment is not placed at a
                // point in the note text.
                attachment.Position = 0xFFFFFFFF;
                attachment.PathName = mailAttachment;

                messageAttachment = Marshal.AllocHGlobal(Marshal.SizeOf(attachment));
                Marshal.StructureToPtr(attachment, messageAttachment, false);

                message.nFileCount = 1;
                message.lpFiles = messageAttachment;
            }

            // Starting at -1 makes the method return false if the native call throws.
            lastError = -1;
            try {
                // Flag 0x8 is MAPI_DIALOG, so the mail client shows its compose window, parented
                // to windowHandle, before sending.
                lastError = MAPISendMail(IntPtr.Zero, windowHandle, ref message, 0x00000008, 0);
            } catch (Exception ex) {
                ServiceManager.TraceException(ex);
            }
            // Freeing after the try/catch releases the blocks on success, failure and exception
            // alike.
            Marshal.FreeHGlobal(senderPointer);
            Marshal.FreeHGlobal(recipientPointer);
            if (mailAttachment != null) {
                Marshal.FreeHGlobal(messageAttachment);
            }

            return (lastError == 0);
        }
    }
}

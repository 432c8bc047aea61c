/*
 * Holds the fixed GUID that identifies this application as a static value.
 */
using System;
using Devart.CodeCompare.Ipc;
using Devart.CodeCompare;
using Devart.Shell;


internal static class ApplicationIdentity
{
    public static readonly Guid ApplicationId = new Guid("{18a0a4bd-9104-40a4-89e6-75b65802c379}");
}

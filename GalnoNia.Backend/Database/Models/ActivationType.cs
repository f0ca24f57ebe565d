/*
 * Names the kinds of activation, stored in one byte: none, hardware or software.
 */
namespace GalnoNia.Backend.Database.Models;

public enum ActivationType : byte
{
    None,
    Hardware,
    Software
};

/*
 * Wonder parameter groups numbered Size 1, Form 2, Finish 3, Gallery 4.
 */
using UnityEngine;

public enum WonderParamGroup
{
    Size = 1,
    Form,
    Finish,
    Gallery,
}

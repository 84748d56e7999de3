/*
 * Defines the kinds of JSON value, with None first, and a parameterless delegate that produces
 * IJsonWrapper instances.
 */
using System;
using LitJson;

namespace MIVEFEN.LitJson {
    public enum JsonType {
        None,

        Object,
        Array,
        String,
        Natural,
        Real,
        Boolean
    }

    public delegate IJsonWrapper WrapperFactory ();
}

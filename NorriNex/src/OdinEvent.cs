namespace NorriNex
{
    using System;
    using System.IO;

    public class OdinEvent
    {
        public int value;     //if itemype is an event, then the value is the id of that event. If it's a trigger value is the id of that trigger.
        public int valuetype; // 0 for trigger 1 for event, can use enum
        public string name;

        public OdinEvent(int val, int valtype, String nam)
        {

            value = val;
            valuetype = valtype;
            name = nam;
        }


        override public String ToString()
        {
            return name;
        }

        /// <summary>
        /// Record layout is: a leading int record type (always written as 0), the name length, the
        /// name's chars, then value and valuetype. Deserialize reads the fields in this same order.
        /// </summary>
        public void Serialize(BinaryWriter bw)
        {
            bw.Write(0); //no timed collision events yet
            bw.Write(name.Length);
            if (name.Length > 0)
            {
                bw.Write(name.ToCharArray());
            }
            bw.Write(value);
            bw.Write(valuetype);
        }

        public void Deserialize(BinaryReader br)
        {
            // For any type other than 0, only this leading int is consumed and the rest of the
            // record is left in the stream.
            int type = br.ReadInt32();
            switch (type)
            {
                case 0:
                    {
                        int numLettersName = br.ReadInt32();

                        if (numLettersName > 0)
                        {
                            char[] nameChars = br.ReadChars(numLettersName);
                            this.name = new string(nameChars);
                        }
                        else
                        {
                            // An empty name, as Serialize writes it, loads as empty.
                            this.name = "";
                        }
                        this.value = br.ReadInt32();
                        this.valuetype = br.ReadInt32();
                    }
                    break;
                default:
                    break;
            }


        }
    }

}

// Stand-in for Z.Expressions.Eval (Z.Expressions.Eval needs a paid licence): evaluates a C#
// expression such as "\"Gast\" != \"\" && 3 > 0" with the DynamicExpresso interpreter.
using DynamicExpresso;

namespace Z.Expressions
{
    public static class Eval
    {
        public static T Execute<T>(string code)
        {
            return new Interpreter().Eval<T>(code);
        }
    }
}

#!/usr/bin/env bash
# Throwaway OpenLDAP server for the Ldap tests (test fixture, not part of the device).
#   eval "$(bash .ci/slapd.sh start)"   # starts it and prints the variables the tests read
#                                       # (also in $LDAP_TEST_DIR/env)
#   bash .ci/slapd.sh stop
# Its own folder ($LDAP_TEST_DIR, default $TMPDIR/avdevice-slapd), its own slapd.conf, a test CA,
# LDAPS on 127.0.0.1:$LDAP_TEST_PORT (default 6360) only. Nothing of the machine's slapd setup is
# read or touched, no systemd. Needs the Debian packages slapd, ldap-utils and openssl.
# The directory mimics what 013_Ldap expects of Active Directory: suffix DC=localhost (the domain
# of accounts "name@localhost", as 013 resolves it through DNS), sAMAccountName, userPrincipalName,
# memberOf, object classes user and group.
set -euo pipefail
DIR=${LDAP_TEST_DIR:-${TMPDIR:-/tmp}/avdevice-slapd}
PORT=${LDAP_TEST_PORT:-6360}

stop() {
  if [ -f "$DIR/slapd.pid" ]; then
    kill "$(cat "$DIR/slapd.pid")" 2>/dev/null || true
    for _ in $(seq 50); do [ -f "$DIR/slapd.pid" ] || break; sleep 0.1; done
  fi
  rm -rf "$DIR"
}

start() {
  stop
  mkdir -p "$DIR/db"
  cd "$DIR"

  # Test CA and a server certificate for localhost / 127.0.0.1 and this host's names (libldap checks
  # the name "localhost" as the machine's own host name).
  openssl req -x509 -newkey rsa:2048 -nodes -days 2 -subj "/CN=AVDevice test CA" \
    -keyout ca.key -out ca.crt 2>/dev/null
  openssl req -newkey rsa:2048 -nodes -subj "/CN=localhost" -keyout server.key -out server.csr 2>/dev/null
  printf 'subjectAltName=DNS:localhost,DNS:%s,DNS:%s,IP:127.0.0.1\n' \
    "$(hostname)" "$(hostname -f 2>/dev/null || hostname)" > san.ext
  openssl x509 -req -in server.csr -CA ca.crt -CAkey ca.key -CAcreateserial -days 2 \
    -extfile san.ext -out server.crt 2>/dev/null
  # .NET trust (SSL_CERT_FILE): the system bundle plus the test CA.
  cat /etc/ssl/certs/ca-certificates.crt ca.crt > trust.pem 2>/dev/null || cp ca.crt trust.pem

  cat > ad.schema <<'EOF'
# The few Active Directory names 013_Ldap reads. memberOf holds the group DNs as AD writes them.
attributetype ( 1.2.840.113556.1.4.221 NAME 'sAMAccountName'
  EQUALITY caseIgnoreMatch SUBSTR caseIgnoreSubstringsMatch
  SYNTAX 1.3.6.1.4.1.1466.115.121.1.15 SINGLE-VALUE )
attributetype ( 1.2.840.113556.1.4.656 NAME 'userPrincipalName'
  EQUALITY caseIgnoreMatch SYNTAX 1.3.6.1.4.1.1466.115.121.1.15 SINGLE-VALUE )
attributetype ( 1.2.840.113556.1.2.102 NAME 'memberOf'
  EQUALITY caseIgnoreMatch SYNTAX 1.3.6.1.4.1.1466.115.121.1.15 )
objectclass ( 1.2.840.113556.1.5.9 NAME 'user' SUP inetOrgPerson STRUCTURAL
  MAY ( sAMAccountName $ userPrincipalName $ memberOf ) )
objectclass ( 1.2.840.113556.1.5.8 NAME 'group' SUP groupOfNames STRUCTURAL
  MAY ( sAMAccountName $ memberOf ) )
EOF

  cat > slapd.conf <<EOF
include /etc/ldap/schema/core.schema
include /etc/ldap/schema/cosine.schema
include /etc/ldap/schema/inetorgperson.schema
include $DIR/ad.schema
pidfile $DIR/slapd.pid
argsfile $DIR/slapd.args
TLSCACertificateFile $DIR/ca.crt
TLSCertificateFile $DIR/server.crt
TLSCertificateKeyFile $DIR/server.key
database ldif
suffix "DC=localhost"
directory $DIR/db
rootdn "CN=admin,DC=localhost"
rootpw admin-Secret1
access to attrs=userPassword by anonymous auth by self write by * none
access to * by * read
EOF

  cat > data.ldif <<'EOF'
dn: DC=localhost
objectClass: dcObject
objectClass: organization
o: localhost
dc: localhost

dn: OU=Users,DC=localhost
objectClass: organizationalUnit
ou: Users

dn: OU=Groups,DC=localhost
objectClass: organizationalUnit
ou: Groups

dn: CN=alice,OU=Users,DC=localhost
objectClass: user
cn: alice
sn: Smith
givenName: Alice
sAMAccountName: alice
userPrincipalName: alice@localhost
memberOf: CN=Admins,OU=Groups,DC=localhost
userPassword: Alice-Secret1

dn: CN=bob,OU=Users,DC=localhost
objectClass: user
cn: bob
sn: Jones
givenName: Bob
sAMAccountName: bob
userPrincipalName: bob@localhost
userPassword: Bob-Secret1

dn: CN=Admins,OU=Groups,DC=localhost
objectClass: group
cn: Admins
sAMAccountName: Admins
member: CN=alice,OU=Users,DC=localhost
EOF

  slapadd -f slapd.conf -l data.ldif >/dev/null
  slapd -f slapd.conf -h "ldaps://127.0.0.1:$PORT/"
  for try in $(seq 50); do
    LDAPTLS_CACERT="$DIR/ca.crt" ldapsearch -x -LLL -H "ldaps://localhost:$PORT" -b "DC=localhost" \
      -s base dn >/dev/null 2>&1 && break
    [ "$try" -lt 50 ] || { echo "slapd does not answer on port $PORT" >&2; exit 1; }
    sleep 0.2
  done

  # Read by the tests (LDAP_STANDIN_PORT: the port the stand-in Novell.Directory.Ldap connects to),
  # libldap (LDAPTLS_CACERT) and .NET (SSL_CERT_FILE).
  cat > env <<EOF
export LDAP_STANDIN_PORT=$PORT
export LDAPTLS_CACERT=$DIR/ca.crt
export SSL_CERT_FILE=$DIR/trust.pem
EOF
  cat env
}

case "${1:-}" in
  start) start ;;
  stop) stop ;;
  *) echo "usage: $0 start|stop" >&2; exit 2 ;;
esac
